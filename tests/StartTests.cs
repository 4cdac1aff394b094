/*
 * Checks that a game set up at the licence dialog is still held there after Run(10): the licence
 * text is shown, the logo is hidden, and the start menu is open without its start button.
 */
using com.unity.mgobe;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheStartStopsAtTheLicenceDialog()
    {
        var game = Game.AtLicenceDialog();
        game.Run(10);

        var controller = game.Controller;
        Assert.Equal(Game.LicenceText, game.Dialog.CurrentText);
        Assert.False(controller.logoController.gameObject.activeSelf);
        Assert.True(controller.startMenuView.activeSelf);
        Assert.False(controller.startMenuStartGameButton.gameObject.activeSelf);
        // Neither the game nor the Listener has started yet.
        Assert.False(controller.GameReady);
        Assert.False(Listener.IsInited());
        Assert.Equal(5, UserInfo.dictionarySelection.Count);
        Assert.Contains("前往下载", Program.Screen());
    }
}
