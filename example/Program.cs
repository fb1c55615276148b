// Does the host's part on the stand-ins in stubs/: sets the scene, loads BikeNBat, holds the pad's
// buttons while raising Tick, lets the swing end, takes the player off the bike and prints the
// targets. Arguments: bike model, buttons held as in the ini, hold time in ms.
using System;
using System.Linq;
using GTA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalviDex
{
    static class Program
    {
        static void Main(string[] args)
        {
            string bikeModel = args.Length > 0 ? args[0] : "PCJ";
            Buttons held = new ControllerParser().MapButtons(args.Length > 1 ? args[1] : "RB").Aggregate((a, b) => a | b);
            int holdTime = args.Length > 2 ? int.Parse(args[2]) : 2000;

            Ped player = Host.Player.Character;
            player.EnterAsDriver(new Vehicle(bikeModel, true, player.Position));
            player.Weapons.Current.Type = Weapon.Melee_BaseballBat;
            Ped pedestrian = new Ped(new Vector3(1f, 0f, 0f));
            Vehicle car = new Vehicle("SULTAN", false, new Vector3(-1.5f, 0f, 0f));
            new Ped(car.Position).EnterAsDriver(car);
            Ped farPedestrian = new Ped(new Vector3(20f, 0f, 0f));

            GamePad.SetState(PlayerIndex.One, new GamePadState(true, 0));
            BikeNBat script = new BikeNBat();
            GamePad.SetState(PlayerIndex.One, new GamePadState(true, held));
            for (int time = 0; time < holdTime; time += script.Interval)
                Host.RaiseTick(script);
            GamePad.SetState(PlayerIndex.One, new GamePadState(true, 0));
            for (int time = 0; time < PedAnimation.Length; time += script.Interval)
                Host.RaiseTick(script);
            player.LeaveVehicle();
            Host.RaiseTick(script);

            Console.WriteLine("pedestrian: health " + pedestrian.Health + ", velocity " + pedestrian.Velocity);
            Console.WriteLine("car: engine health " + car.EngineHealth + ", velocity " + car.Velocity);
            Console.WriteLine("far pedestrian: health " + farPedestrian.Health + ", velocity " + farPedestrian.Velocity);
        }
    }
}
