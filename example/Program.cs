// Does the script hook's part on the stand-in game: lays out peds, creates the script and ticks it.
using System;
using System.Linq;
using System.Threading;
using RDR2;
using RDR2.Math;
using TelviLio;

namespace Example
{
    /// <summary>
    /// Runs the crowd script by hand: builds a player, an enemy and five bystanders, ticks a Client
    /// through a fight and its end, and prints each bystander's new tasks after every phase.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Shared with Report, which measures every bystander's distance from this ped.
        /// </summary>
        private static Ped player;
        private static Ped[] bystanders;

        public static void Main()
        {
            // The player stands at the origin, so each bystander's distance is the length of its
            // offset: 1, 3, 5, 10 and 50 m.
            player = World.CreatePed("player", new Vector3(0f, 0f, 0f));
            player.IsPlayer = true;
            Game.Player.Character = player;
            Ped enemy = World.CreatePed("enemy", new Vector3(1f, 0f, 0f));
            enemy.IsInCombat = true;
            bystanders = new[]
            {
                World.CreatePed("near", new Vector3(0f, 1f, 0f)),
                World.CreatePed("band", new Vector3(0f, -3f, 0f)),
                World.CreatePed("walker", new Vector3(-5f, 0f, 0f)),
                World.CreatePed("far", new Vector3(10f, 0f, 0f)),
                World.CreatePed("distant", new Vector3(0f, 50f, 0f)),
            };
            Client client = new Client();

            // Melee is set before the first tick so that tick sees the fight start; the tests
            // expect only peds from 2 up to under 40 m to gather, so near (1 m) and distant (50 m)
            // stay idle.
            player.IsInMeleeCombat = true;
            Tick(client);
            Report("The fight starts");

            // The stand-in moves nobody, so the walker is put where its walk would bring it.
            bystanders[2].Position = new Vector3(-1.5f, 0f, 0f);
            Tick(client);
            Report("The fight goes on; the walker has come within 2 m");

            enemy.IsAlive = false;
            player.IsInMeleeCombat = false;
            Tick(client);
            // Taken right after the tick that saw the fight end, so the printed delay counts from
            // then.
            DateTime quiet = DateTime.Now;
            Report("The enemy dies and the player leaves melee");

            // Ticks until any bystander has a task; Report cleared every list, so only new tasks
            // end the loop.
            while (bystanders.All(ped => ped.Task.Given.Count == 0))
            {
                Tick(client);
            }
            Report($"The crowd wanders off {(DateTime.Now - quiet).TotalSeconds:0.0} s later");
        }

        private static void Tick(Client client)
        {
            // Sleeping the client's own Interval keeps the ticks in real time, which the wander
            // delay depends on.
            Thread.Sleep(client.Interval);
            client.RaiseTick();
        }

        private static void Report(string phase)
        {
            Console.WriteLine(phase + ":");
            foreach (Ped ped in bystanders)
            {
                string tasks = ped.Task.Given.Count == 0 ? "nothing" : string.Join(", ", ped.Task.Given);
                Console.WriteLine($"  {ped.Name,-8}{player.Position.DistanceTo(ped.Position),5:0.0} m  {tasks}");
                // Clearing here makes each report show only the tasks given since the previous
                // one.
                ped.Task.Given.Clear();
            }
        }
    }
}
