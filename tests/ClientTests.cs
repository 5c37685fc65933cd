/*
 * Checks the Client's crowd behaviour by placing peds along the x axis around a player at the
 * origin, flipping combat flags, raising ticks by hand and comparing each ped's Task.Given
 * strings. The constructor empties the shared world and rebuilds the player, enemy and client for
 * every test, so each test starts from the same layout. Thread.Sleep is used only where elapsed
 * time matters.
 */
using System.Threading;
using RDR2;
using RDR2.Math;
using Xunit;

namespace TelviLio.Tests
{
    // One class, so no two tests share the stand-in's world at once.
    public class ClientTests
    {
        private readonly Ped player;
        private readonly Ped enemy;
        private readonly Client client;

        public ClientTests()
        {
            // The world is static, so peds left by an earlier test would otherwise be counted as
            // bystanders.
            foreach (Ped ped in World.GetAllPeds())
            {
                ped.Delete();
            }
            player = Place("player", 0f);
            player.IsPlayer = true;
            Game.Player.Character = player;
            enemy = Place("enemy", 5f);
            enemy.IsInCombat = true;
            client = new Client();
        }

        private static Ped Place(string name, float x)
        {
            return World.CreatePed(name, new Vector3(x, 0f, 0f));
        }

        [Fact]
        public void FightStartGathersBystandersBetweenTwoAndFortyMetres()
        {
            Ped near = Place("near", 1.5f);
            Ped watcher = Place("watcher", 10f);
            Ped distant = Place("distant", 40f);
            player.IsInMeleeCombat = true;
            client.RaiseTick();

            // The watcher at 10 m turns to the player and heads to its position; near (1.5 m) and
            // distant (exactly 40 m) get nothing, so 40 m is outside the range, and the fighters
            // are never tasked.
            Assert.Equal(new[] { "TurnTo player", "GoTo (0.0, 0.0, 0.0)" }, watcher.Task.Given);
            Assert.Empty(near.Task.Given);
            Assert.Empty(distant.Task.Given);
            Assert.Empty(enemy.Task.Given);
            Assert.Empty(player.Task.Given);
        }

        [Fact]
        public void FightKeepsSpectatorsWithinTwoToThreeAndAHalfMetres()
        {
            Ped band = Place("band", 3f);
            Ped walker = Place("walker", 5f);
            Ped far = Place("far", 10f);
            Ped gone = Place("gone", 6f);
            player.IsInMeleeCombat = true;
            client.RaiseTick();
            // Cleared so the assertions see only the second tick's tasks.
            foreach (Ped ped in new[] { band, walker, far, gone })
            {
                ped.Task.Given.Clear();
            }

            walker.Position = new Vector3(1.5f, 0f, 0f);
            gone.Delete();
            client.RaiseTick();

            // Band at 3 m only turns, walker moved inside 2 m is stopped and turned, far at 10 m
            // is sent to x = 8, 2 m short of the player, and the deleted ped gets nothing.
            Assert.Equal(new[] { "TurnTo player" }, band.Task.Given);
            Assert.Equal(new[] { "StandStill", "TurnTo player" }, walker.Task.Given);
            Assert.Equal(new[] { "GoTo (8.0, 0.0, 0.0)" }, far.Task.Given);
            Assert.Empty(gone.Task.Given);
        }

        [Fact]
        public void CrowdWandersOffFiveSecondsAfterTheFight()
        {
            Ped watcher = Place("watcher", 10f);
            player.IsInMeleeCombat = true;
            client.RaiseTick();
            watcher.Task.Given.Clear();

            player.IsInMeleeCombat = false;
            enemy.IsInCombat = false;
            client.RaiseTick();
            Thread.Sleep(1000);

            // Out of melee, a remembered enemy fighting again holds the crowd.
            enemy.IsInCombat = true;
            client.RaiseTick();
            Assert.Contains("GoTo (8.0, 0.0, 0.0)", watcher.Task.Given);
            watcher.Task.Given.Clear();
            enemy.IsInCombat = false;
            client.RaiseTick();
            // 4.5 s after the enemy stopped again is under 5 s, so the 1 s waited earlier did not
            // count.
            Thread.Sleep(4500);
            client.RaiseTick();
            Assert.Empty(watcher.Task.Given);

            // 5.1 s after the last fighting, the crowd is sent off.
            Thread.Sleep(600);
            client.RaiseTick();
            Assert.Equal(new[] { "WanderAround" }, watcher.Task.Given);
        }
    }
}
