/*
 * Turns nearby bystanders into an audience for the player's melee fights. Each tick reads the
 * player's melee state. The first melee tick records bystanders 2 to 40 m away and every other ped
 * then in combat, and later ticks keep those bystanders close. Once the player leaves melee and
 * none of the recorded combatants is still alive and fighting, a 5 second countdown ends by
 * sending the bystanders off to wander. isFighting, waitingToDisperse and fightEndTime carry this
 * state from one tick to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RDR2;
using RDR2.Math;
using RDR2.Native;

namespace TelviLio
{
    public class Client : Script
    {
        private Ped player;
        private DateTime fightEndTime;
        private bool isFighting = false;
        private List<Ped> spectators = new List<Ped>();
        private List<Ped> enemiesInvolved = new List<Ped>();
        /// <summary>
        /// True while the 5 second countdown in fightEndTime is running. It is cleared whenever
        /// fighting resumes, so the next quiet stretch gets a fresh deadline.
        /// </summary>
        private bool waitingToDisperse = false;

        public Client()
        {
            Tick += OnTick;
            // Ticks run about 300 ms apart, so distances and the deadline are checked at that
            // pace.
            Interval = 300;
        }

        private void OnTick(object sender, EventArgs e)
        {
            player = Game.Player.Character;

            if (player.IsInMeleeCombat)
            {
                waitingToDisperse = false;
                if (!isFighting)
                {
                    isFighting = true;
                    GatherSpectators(player);
                    TrackEnemiesInvolved();
                }
                else
                {
                    KeepSpectatorsAround();
                }
            }
            else
            {
                if (isFighting)
                {
                    bool anyEnemiesAlive = false;
                    foreach (Ped enemy in enemiesInvolved)
                    {
                        if (enemy.Exists() && enemy.IsAlive && enemy.IsInCombat)
                        {
                            anyEnemiesAlive = true;
                            break;
                        }
                    }

                    if (!anyEnemiesAlive)
                    {
                        // The deadline is set only once per quiet stretch.
                        if (!waitingToDisperse)
                        {
                            fightEndTime = DateTime.Now.AddSeconds(5);
                            waitingToDisperse = true;
                        }

                        // Example: quiet begins at t, so the deadline is t+5 s, and dispersal
                        // happens on the first tick at or after that moment.
                        if (DateTime.Now >= fightEndTime)
                        {
                            isFighting = false;
                            DisperseSpectators();
                        }
                    }
                    else
                    {
                        KeepSpectatorsAround();
                        // A combatant still fighting cancels the countdown even though the player
                        // is out of melee.
                        waitingToDisperse = false;
                    }
                }
            }
        }

        private void TrackEnemiesInvolved()
        {
            enemiesInvolved.Clear();
            // The list is built once, on the first melee tick, so peds that start fighting later
            // are never checked when deciding to disperse.
            Ped[] allPeds = World.GetAllPeds();
            foreach (Ped ped in allPeds)
            {
                if (ped.Exists() && ped != player && ped.IsInCombat && !enemiesInvolved.Contains(ped))
                {
                    enemiesInvolved.Add(ped);
                }
            }
        }

        private void GatherSpectators(Ped player)
        {
            spectators.Clear();
            Vector3 playerPos = player.Position;
            Ped[] allPeds = World.GetAllPeds();
            List<Ped> peds = allPeds.ToList();

            foreach (Ped ped in peds)
            {
                if (ped.Exists() && ped != player && !spectators.Contains(ped) && !ped.IsInCombat && !ped.IsPlayer)
                {
                    float dist = playerPos.DistanceTo(ped.Position);
                    // Example: a ped 1.5 m or 45 m away is skipped, and one 10 m away is enlisted.
                    if (dist > 2.0f && dist < 40.0f)
                    {
                        // They head to the player's own spot, the walk given last, as each task replaces
                        // the one before. KeepSpectatorsAround then holds them once they come within 2 m.
                        ped.Task.TurnTo(player, 1000);
                        ped.Task.GoTo(player.Position, 1.0f, 3000);
                        spectators.Add(ped);
                    }
                }
            }
        }

        private void KeepSpectatorsAround()
        {
            Vector3 playerPos = player.Position;

            foreach (Ped ped in spectators)
            {
                if (ped.Exists())
                {
                    float dist = playerPos.DistanceTo(ped.Position);

                    // Under 2 m the ped stands still and then turns. From 2 to 3.5 m it only
                    // turns. Beyond 3.5 m it walks a 2 m step toward the player and skips the
                    // turn, so a ped 10 m away reaches 8 m after one tick.
                    if (dist < 2.0f)
                    {
                        ped.Task.StandStill(1000);
                    }
                    else if (dist > 3.5f)
                    {
                        Vector3 dir = (playerPos - ped.Position).Normalized;
                        Vector3 target = ped.Position + dir * 2f;
                        ped.Task.GoTo(target, 1.5f, 2000);
                        continue;
                    }

                    ped.Task.TurnTo(player, 1000);
                }
            }
        }

        private void DisperseSpectators()
        {
            foreach (Ped ped in spectators)
            {
                if (ped.Exists())
                {
                    ped.Task.WanderAround();
                }
            }
            // The list is emptied so that a later fight gathers spectators again from scratch.
            spectators.Clear();
        }
    }
}
