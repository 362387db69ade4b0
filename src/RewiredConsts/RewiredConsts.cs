/*
 * Holds fixed integer IDs that the Rewired input library uses for input actions, action
 * categories, controller layouts and players. Code can refer to an input by a named constant
 * instead of a raw number or a string. The Rewired.Dev attributes attach a category name and a
 * display name to each action or player ID. Because these are const fields, C# copies their values
 * into any code that uses them, so changing a value means recompiling that code as well.
 */
namespace RewiredConsts
{
    /// <summary>
    /// Each action constant pairs a numeric ID with the category and display name given in its
    /// attribute. The 33 IDs cover 0 through 32 with no gaps and no repeats. They are grouped in
    /// source by category, not in numeric order, so check the whole list before picking a new
    /// number.
    /// </summary>
    public static class Action
    {
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Right Stick")]
        public const int RightStick = 31;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Left Stick")]
        public const int LeftStick = 32;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "UiSubmit")]
        public const int UiSubmit = 0;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "UiCancel")]
        public const int UiCancel = 1;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "UiPause")]
        public const int UiPause = 2;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "UiSelect")]
        public const int UiSelect = 3;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "PreviousTab")]
        public const int PreviousTab = 4;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "NextTab")]
        public const int NextTab = 5;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "UiHorizontal")]
        public const int UiHorizontal = 6;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "UiVertical")]
        public const int UiVertical = 7;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "None")]
        public const int None = 8;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "UiUpButton")]
        public const int UiUpButton = 9;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "UiDownButton")]
        public const int UiDownButton = 10;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "UiLeftButton")]
        public const int UiLeftButton = 11;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "UiRightButton")]
        public const int UiRightButton = 12;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "UiSell")]
        public const int UiSell = 13;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "UiSecondaryAction")]
        public const int UiSecondaryAction = 14;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "PreviousView")]
        public const int PreviousView = 15;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "NextView")]
        public const int NextView = 16;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "ToggleInfo")]
        public const int ToggleInfo = 25;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "Toggle Lock Item")]
        public const int ToggleLockItem = 26;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "UiScroll")]
        public const int UiScroll = 27;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "UiNavigation", friendlyName = "UiPan")]
        public const int UiPan = 30;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "QuickAccess", friendlyName = "Inventory")]
        public const int Inventory = 17;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "QuickAccess", friendlyName = "Forge")]
        public const int Forge = 18;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "QuickAccess", friendlyName = "Storage")]
        public const int Storage = 19;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "QuickAccess", friendlyName = "Tavern")]
        public const int Tavern = 20;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "QuickAccess", friendlyName = "Recruit")]
        public const int Recruit = 21;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "QuickAccess", friendlyName = "Shop")]
        public const int Shop = 22;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "QuickAccess", friendlyName = "Fight")]
        public const int Fight = 23;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "QuickAccess", friendlyName = "Raid")]
        public const int Raid = 24;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "ClanSelect", friendlyName = "EditName")]
        public const int EditName = 28;
        [Rewired.Dev.ActionIdFieldInfo(categoryName = "ClanSelect", friendlyName = "ShowRuneCircle")]
        public const int ShowRuneCircle = 29;
    }

    /// <summary>
    /// Only Default is exposed here, although the action attributes name the UiNavigation,
    /// QuickAccess and ClanSelect categories as well.
    /// </summary>
    public static class Category
    {
        public const int Default = 0;
    }

    /// <summary>
    /// Each controller type has its own nested class, so every Default is qualified by its type,
    /// such as Layout.Keyboard.Default. All four hold the value 0.
    /// </summary>
    public static class Layout
    {
        public static class CustomController
        {
            public const int Default = 0;
        }
        public static class Joystick
        {
            public const int Default = 0;
        }
        public static class Keyboard
        {
            public const int Default = 0;
        }
        public static class Mouse
        {
            public const int Default = 0;
        }
    }

    public static class Player
    {
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName = "System")]
        public const int System = 9999999;
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName = "Player0")]
        public const int Player0 = 0;
    }
}
