using UnityEngine;
using Xunit;


public class PopoutTests
{
    [Fact]
    public void ConfirmFiresOncePerOpeningAndDropsItsHandlersOnClose()
    {
        Engine.Reset(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-popout"));
        var popout = Engine.Create<ConfirmPopout>("ConfirmPopout");
        int confirmed = 0;
        popout.OnConfirmClicked += (s, e) => confirmed++;

        popout.Confirm();
        popout.Confirm();
        Assert.Equal(1, confirmed);

        popout.gameObject.SetActive(false);
        popout.gameObject.SetActive(true);
        popout.Confirm();
        Assert.Equal(1, confirmed);
    }
}
