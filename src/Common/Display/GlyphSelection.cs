/*
 * Asset describing which action prompts a screen offers. It holds a flag for the slide-in
 * animation and an ordered list of entries, and each entry has Rewired action ids, a localization
 * table and key, and conditions that decide whether it is shown.
 */
using Ateo.Conditions;
using Rewired;
using UnityEngine;

namespace Common.Display
{
    [CreateAssetMenu(fileName = "GlyphSelection", menuName = "Data/GlyphSelection", order = 0)]
    public class GlyphSelection : ScriptableObject
    {
        [SerializeField] private bool _animateIn = true;
        
        [SerializeField] private GlyphEntry[] avaliableEntries;
        
        
        public bool AnimateIn => _animateIn;
        
        
        public GlyphEntry[] AvaliableEntries => avaliableEntries;
        
        
        [System.Serializable]
        public class GlyphEntry
        {
            [ActionIdProperty(typeof(RewiredConsts.Action))]
            [SerializeField] private int[] _actionIds = {-1}; //rewiredID
            [SerializeField] private bool _hold;
            
            /// <summary>
            /// The label table defaults to "Controller" unless it is changed on the asset.
            /// </summary>
            [SerializeField] private string _table = "Controller";
            [SerializeField] private string _key;
            
            [SerializeField] private Condition[] _conditionsToBeActive;
            [SerializeField] private Condition[] _conditionsToBeInactive;


            public int[] ActionIds => _actionIds;
            public bool Hold => _hold;
            public string LocalisationTable => _table;
            public string LocalisationKey => _key;

            /// <summary>
            /// Returns true only when every condition in _conditionsToBeActive is valid and none in
            /// _conditionsToBeInactive is; a null or empty array adds no requirement. For example,
            /// one active condition that holds plus one inactive condition that also holds returns
            /// false.
            /// </summary>
            public bool MeetsConditions()
            {
                if (_conditionsToBeActive == null && _conditionsToBeInactive == null)
                {
                    return true;
                }

                if (_conditionsToBeActive != null)
                {
                    foreach (var condition in _conditionsToBeActive)
                    {
                        if (!condition.IsValid())
                        {
                            return false;
                        }
                    }
                }
                
                if (_conditionsToBeInactive != null)
                {
                    foreach (var condition in _conditionsToBeInactive)
                    {
                        if (condition.IsValid())
                        {
                            return false;
                        }
                    }
                }

                return true;
                
            }
        }
    }
}
