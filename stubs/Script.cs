// Stand-in for the game's .NET script host, a whole engine that is not rebuilt here: the script,
// game and timer members that src/ calls, plus Host, the host's side that the example and the
// tests use to run a script. Game time is kept in ms and moves only when Host raises a Tick.
using System;

namespace GTA
{
    public enum GameEpisode { Base, TLAD, TBOGT }

    public abstract class Script
    {
        public int Interval;
        public event EventHandler Tick;

        /// <summary>
        /// The script file's path as the host gives it, with backslashes.
        /// </summary>
        public string Filename
        {
            get { return GetType().Assembly.Location.Replace('/', '\\'); }
        }

        public Player Player
        {
            get { return Host.Player; }
        }

        internal void RaiseTick()
        {
            if (Tick != null)
                Tick(this, EventArgs.Empty);
        }
    }

    public class Player
    {
        public readonly Ped Character = new Ped(new Vector3(0f, 0f, 0f));
    }

    public static class Game
    {
        public static GameEpisode CurrentEpisode;
        public static readonly GameConsole Console = new GameConsole();
    }

    public class GameConsole
    {
        public void Print(string text)
        {
            System.Console.WriteLine(text);
        }
    }

    /// <summary>
    /// Counts game time from Start; after Stop, ElapsedTime keeps the time that was held.
    /// </summary>
    public class Timer
    {
        private int startTime;
        private int heldTime;
        public bool isRunning;

        public int ElapsedTime
        {
            get { return isRunning ? Host.Time - startTime : heldTime; }
        }

        public void Start()
        {
            startTime = Host.Time;
            isRunning = true;
        }

        public void Stop()
        {
            heldTime = ElapsedTime;
            isRunning = false;
        }
    }

    /// <summary>
    /// The host's side: a new scene with the local player on foot, and the script's Tick raised
    /// after game time has moved on by its Interval.
    /// </summary>
    public static class Host
    {
        public static int Time;
        public static Player Player;

        static Host()
        {
            Reset();
        }

        public static void Reset()
        {
            Time = 0;
            World.Clear();
            Player = new Player();
            Game.CurrentEpisode = GameEpisode.Base;
        }

        public static void RaiseTick(Script script)
        {
            Time += script.Interval;
            script.RaiseTick();
        }

        /// <summary>Writes a ped's task or a native call as one line on standard output.</summary>
        internal static void Log(string kind, params object[] words)
        {
            Console.WriteLine(kind + " " + string.Join(" ", words));
        }
    }
}
