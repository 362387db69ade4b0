/*
 * Packages the global save data and six per-slot save groups into one object that can be turned
 * into bytes and back, and merges two such snapshots. CreateMobileSaveGame fills it from
 * SaveDataManager's singleton. ToByteArray and FromByteArray run it through the SaveGame library's
 * configured serializer and optional password encoding. Merge keeps the newer snapshot and folds
 * in unlocks and more advanced runs from the older one. Slots live at list indices 0 to 5 and are
 * addressed as slot IDs 1 to 6.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BayatGames.SaveGameFree;
using BayatGames.SaveGameFree.Serializers;
using UnityEngine;



namespace Platforms.Mobile
{
    [Serializable]
    public class MobileSaveGame
    {
        public const string VERSION = "1.0";
        
        public SaveDataManager.GlobalData GlobalData;
        
        /// <summary>
        /// Pre-filled with six nulls so slots can be assigned by index; merging skips any slot that
        /// is null on either side.
        /// </summary>
        public List<GameDataGroup> GameData = new List<GameDataGroup>(6) {null,null,null,null,null,null};
        
        /// <summary>
        /// Set to the construction time in UTC; Merge compares this value to choose the snapshot
        /// that leads.
        /// </summary>
        public DateTime SaveTime = DateTime.UtcNow;
        
        /// <summary>
        /// Serializes into memory, then either base64-encodes the bytes and runs them through
        /// SaveGame's encoder with its password, or reads them as text in SaveGame's default
        /// encoding. The string is returned as UTF-8 bytes, and FromByteArray reverses these steps,
        /// so both sides need the same Encode setting.
        /// </summary>
        public byte[] ToByteArray()
        {
            Stream stream = null;
            
            stream = new MemoryStream();

            SaveGame.Serializer.Serialize(this, stream, SaveGame.DefaultEncoding);
            
            string retVal;

            if (SaveGame.Encode)
            {
                retVal = Convert.ToBase64String(((MemoryStream)stream).ToArray());
                retVal = SaveGame.Encoder.Encode(retVal, SaveGame.EncodePassword);
            }
            else
            {
                retVal = SaveGame.DefaultEncoding.GetString(((MemoryStream)stream).ToArray());
            }
            
            // close the stream
            stream.Dispose();

            return System.Text.Encoding.UTF8.GetBytes(retVal);
        }
        
        public static MobileSaveGame FromByteArray( byte[] byteArray )
        {
            // An empty array gives null rather than an empty save; a null array throws here when
            // Length is read.
            if ( byteArray.Length == 0 )
            {
                return null;
            }
            
            Stream stream = null;
            
            // Convert to string
            string convertedByteArray = System.Text.Encoding.UTF8.GetString(    byteArray );
        
            if ( SaveGame.Encode )
            {
                // Decode then deserialize
                stream = new MemoryStream(     Convert.FromBase64String(  SaveGame.Encoder.Decode( convertedByteArray, SaveGame.EncodePassword ) ), true );
            }
            else
            {
                stream = new MemoryStream(    SaveGame.DefaultEncoding.GetBytes(   convertedByteArray ) );
            }
            
            MobileSaveGame results = SaveGame.Serializer.Deserialize<MobileSaveGame>(stream, SaveGame.DefaultEncoding);

            stream.Dispose();

            return results;
        }
        
        public static MobileSaveGame Merge(MobileSaveGame original, MobileSaveGame unmerged)
        {
            // The snapshot with the later SaveTime leads and is returned, and the original wins a
            // tie. The lead is changed in place, while the other snapshot only supplies values.
            var lead = original.SaveTime >= unmerged.SaveTime ? original : unmerged;
            var toMerge = original.SaveTime >= unmerged.SaveTime ? unmerged : original;
         
            MergeGlobalData();
            MergeGameData();
            
            return lead;
            
            // Equal integrity sums are taken to mean identical global data. Otherwise each of the
            // four unlock lists becomes the union of both, with lead entries first and duplicates
            // dropped: lead [A, B] and other [B, C] give [A, B, C].
            void MergeGlobalData()
            {
                var leadData = lead.GlobalData;
                var mergingData = toMerge.GlobalData;
                var equalIntegrationSum =
                    leadData.dataIntegritySum == mergingData.dataIntegritySum;
                
                if(equalIntegrationSum)return;

                leadData.unlockedForgeRecipes =
                    leadData.unlockedForgeRecipes.Concat(mergingData.unlockedForgeRecipes).Distinct().ToList();
                
                leadData.unlockedFunctionalities =
                    leadData.unlockedFunctionalities.Concat(mergingData.unlockedFunctionalities).Distinct().ToList();
                
                leadData.unlockedFormations =
                    leadData.unlockedFormations.Concat(mergingData.unlockedFormations).Distinct().ToList();
                
                leadData.unlockedHalls =
                    leadData.unlockedHalls.Concat(mergingData.unlockedHalls).Distinct().ToList();
                
                // The lead's lists have just changed, so its sum is recomputed.
                leadData.ComputeDataIntegritySum();
            }
            
            void MergeGameData()
            {
                // Only indices present in both lists are merged, and index i is slot i + 1.
                var fewerCount = Math.Min(lead.GameData.Count, toMerge.GameData.Count);
                for(var i = 0; i < fewerCount; i++)
                {
                    var lGroup = lead.GameData[i];
                    var mGroup = toMerge.GameData[i];
                    var slotID = i + 1;
                    MergeGameDataGroup(lGroup,mGroup,slotID);
                }
            }
        }
        
        static void MergeGameDataGroup(GameDataGroup leadGroup, GameDataGroup toMergeGroup, int slotID)
        {
            if(toMergeGroup == null || leadGroup == null) return;
            var equalIntegrationSum = leadGroup.GameData.dataIntegritySum ==
                                      toMergeGroup.GameData.dataIntegritySum;
            var equalRuneIntegrationSum = leadGroup.SlotRuneData.dataIntegritySum ==
                                          toMergeGroup.SlotRuneData.dataIntegritySum;
            
            //Can return if both groups are identical
            if(equalIntegrationSum && equalRuneIntegrationSum)return;
            
            var equalRunId = leadGroup.GameData.runId == toMergeGroup.GameData.runId;
            var validDifficulty = leadGroup.GameData.difficulty != ESoloModeDifficulty.NOT_ACTIVE;
            var mergeIsMoreAdvanced = leadGroup.GameData.level < toMergeGroup.GameData.level;
            
            // The other snapshot's slot wins only if the run is the same, the lead's difficulty is
            // not NOT_ACTIVE and the level is strictly higher. For one run at level 3 in the lead
            // and level 5 in the other, the other's data is taken; equal levels keep the lead's.
            if(!equalRunId || !validDifficulty || !mergeIsMoreAdvanced)return;
            
            // All four parts are replaced together so game, rune, slot and checksum data come from
            // one save.
            leadGroup.GameData = toMergeGroup.GameData;
            leadGroup.SlotRuneData = toMergeGroup.SlotRuneData;
            leadGroup.SlotData = toMergeGroup.SlotData;
            leadGroup.ChecksumData = toMergeGroup.ChecksumData;
        }
        
        public static MobileSaveGame CreateMobileSaveGame()
        {
            var retVal = new MobileSaveGame();

            retVal.GlobalData = SaveDataManager.Instance.globalData;
            
            for (int i = 0; i < 6; i++)
            {
                var groupData = new GameDataGroup
                {
                    GameData = SaveDataManager.Instance.GetGameData(i + 1),
                    ChecksumData = SaveDataManager.Instance.GetChecksumData(i + 1),
                    SlotData = SaveDataManager.Instance.GetSlotData(i + 1),
                    SlotRuneData = SaveDataManager.Instance.GetSlotRuneData(i + 1)
                };
                retVal.GameData[i] = groupData;               
            }

            return retVal;
        }
    }
    
    [Serializable]
    public class GameDataGroup
    {
        public SaveDataManager.GameData GameData;
        
        public SaveDataManager.ChecksumData ChecksumData;
        
        public SaveDataManager.SlotData SlotData;
        
        public SaveDataManager.SlotRuneData SlotRuneData;
    }
}
