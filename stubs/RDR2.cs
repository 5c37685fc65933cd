// Stand-in for the game and its .NET script hook, not the game: the members src/Client.cs calls and
// those a host needs to lay out peds and tick it. Nobody moves; each task is recorded on its ped.
using System;
using System.Collections.Generic;
using RDR2.Math;

namespace RDR2
{
    public abstract class Script
    {
        public event EventHandler Tick;

        public int Interval { get; set; }

        // The host calls this once every Interval ms.
        public void RaiseTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class Game
    {
        public static Player Player { get; } = new Player();
    }

    public class Player
    {
        public Ped Character { get; set; }
    }

    public static class World
    {
        private static readonly List<Ped> peds = new List<Ped>();

        public static Ped[] GetAllPeds()
        {
            return peds.FindAll(ped => ped.Exists()).ToArray();
        }

        public static Ped CreatePed(string name, Vector3 position)
        {
            Ped ped = new Ped { Name = name, Position = position };
            peds.Add(ped);
            return ped;
        }
    }

    public class Ped
    {
        private bool deleted;

        public string Name { get; internal init; }
        public bool IsAlive { get; set; } = true;
        public bool IsInCombat { get; set; }
        public bool IsInMeleeCombat { get; set; }
        public bool IsPlayer { get; set; }
        public Vector3 Position { get; set; }
        public PedTasks Task { get; } = new PedTasks();

        public bool Exists()
        {
            return !deleted;
        }

        public void Delete()
        {
            deleted = true;
        }
    }

    public class PedTasks
    {
        // Each task the script gave, oldest first, with its target point or the ped it turns to.
        public List<string> Given { get; } = new List<string>();

        public void GoTo(Vector3 position, float speed, int timeout)
        {
            Given.Add("GoTo " + position);
        }

        public void TurnTo(Ped ped, int duration)
        {
            Given.Add("TurnTo " + ped.Name);
        }

        public void StandStill(int duration)
        {
            Given.Add("StandStill");
        }

        public void WanderAround()
        {
            Given.Add("WanderAround");
        }
    }
}

namespace RDR2.Math
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        private float Length
        {
            get { return MathF.Sqrt(X * X + Y * Y + Z * Z); }
        }

        public Vector3 Normalized
        {
            get { return this * (1f / Length); }
        }

        public float DistanceTo(Vector3 other)
        {
            return (other - this).Length;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3 operator *(Vector3 v, float scale)
        {
            return new Vector3(v.X * scale, v.Y * scale, v.Z * scale);
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"({X:0.0}, {Y:0.0}, {Z:0.0})");
        }
    }
}

namespace RDR2.Native
{
    // src/Client.cs only names this namespace.
    internal static class Placeholder
    {
    }
}
