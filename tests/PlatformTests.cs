// Platform rules on the desktop (SteamHandler on PcHandler, Steam not running): saves, backups, DLC.
using System;
using System.IO;
using Platforms;
using Xunit;

public class PlatformTests : GameTest
{
    [Fact]
    public void BackupsArePrunedToTheTenNewestAndTheSupporterPackIsNotOwned()
    {
        Boot();
        var handler = MainManager.PlatformHandler;
        var day = new DateTime(2024, 1, 1);
        string Name(int i) => $"backup/globalData_{day.AddDays(i):yyyyMMdd}_101010.save";
        for (int i = 0; i < 12; i++)
        {
            handler.Save(Name(i), new SaveDataManager.GlobalData { gems = i });
            File.SetCreationTime(Path.Combine(DataFolder, Name(i)), day.AddDays(i)); // written on its day
        }
        Assert.Equal(day.AddDays(11), handler.GetBackUpTimeAndCheckFiles()); // the newest, so the next backup is due
        Assert.Equal(10, handler.GetBackupFiles().Length);
        Assert.False(handler.Exists(Name(0)) || handler.Exists(Name(1)));
        Assert.Equal(2, handler.Load(Name(2), new SaveDataManager.GlobalData()).gems);
        Assert.False(handler.IsDlcInstalled(EDlcType.SupporterPack));
        NoExceptions();
    }
}
