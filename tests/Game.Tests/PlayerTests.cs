using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// The Player's typed commands play the game's start as on a device: the Start scene loads the
    /// Title, a tap on login reaches the server stand-in, and the Lobby's header shows the coins.
    /// </summary>
    [Fact]
    public void PlayerCommandsGoFromStartThroughTitleLoginToTheLobbyWithThePlayersCoins()
    {
        var dir = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
        var output = new StringWriter();
        using (var server = new GameServer.Server(Path.Combine(dir, "server")).Start())
        {
            Program.Output = output;
            try
            {
                TestDevice.Reset(Path.Combine(dir, "device"));
                Program.Start(Path.Combine(dir, "device"));
                Assert.True(Program.Run("wait 2"));
                Assert.Equal("Title", Application.loadedLevelName);

                Assert.True(Program.Run("send Title Login"));
                Assert.True(Program.Run("wait 3"));
                Assert.Equal("Lobby", Application.loadedLevelName);
                Assert.Contains(server.Log, c => c.Endpoint == "GameLogin" && c["generate_id"] == MainManager.User.GenerateId);
                Assert.Contains(server.Users, u => u.generateId == MainManager.User.GenerateId);

                Assert.True(Program.Run("show Header"));
                Assert.Contains("Coin Label \"" + string.Format("{0:#,0}", 3000) + "\"", output.ToString());
                Assert.Empty(EngineHost.Errors);
                Assert.False(Program.Run("quit"));
            }
            finally
            {
                Program.Output = Console.Out;
            }
        }
    }
}
