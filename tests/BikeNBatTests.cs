/*
 * Drive BikeNBat through the host stub and check what it writes. The constructor builds a fresh
 * scene, Load writes the ini and creates the script, Press sets the held pad buttons, and Tick and
 * Swing move game time. Console output is captured into output for the whole test, so the asserts
 * read the script's messages and the stub's task and native lines together. Dispose puts the
 * console back.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using GTA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TalviDex.Tests
{
    /// <summary>
    /// Runs BikeNBat as the host does, on the stand-in's scene: the player drives a bike with the
    /// bat, a pedestrian and a car with its driver are within the bat's reach, another pedestrian
    /// is not. What the script prints, and the tasks and natives it calls, land in output.
    /// </summary>
    public class BikeNBatTests : IDisposable
    {
        /// <summary>
        /// Captured once, when the class is first used and before any constructor has redirected
        /// the console, so Dispose restores the real output rather than another test's writer.
        /// </summary>
        private static readonly TextWriter console = Console.Out;
        private readonly StringWriter output = new StringWriter();
        private readonly Ped player, pedestrian, farPedestrian;
        private readonly Vehicle bike, car;
        private BikeNBat script;

        public BikeNBatTests()
        {
            // Reset comes first because the host's time, world lists, player and episode are
            // static and would otherwise carry over from the previous test.
            Host.Reset();
            Console.SetOut(output);
            player = Host.Player.Character;
            bike = new Vehicle("PCJ", true, player.Position);
            player.EnterAsDriver(bike);
            player.Weapons.Current.Type = Weapon.Melee_BaseballBat;
            pedestrian = new Ped(new Vector3(1f, 0f, 0f));
            car = new Vehicle("SULTAN", false, new Vector3(-1.5f, 0f, 0f));
            new Ped(car.Position).EnterAsDriver(car);
            farPedestrian = new Ped(new Vector3(20f, 0f, 0f));
            // Connects the pad on port One with nothing held, since GamePad's states are static
            // and an earlier test may have left buttons down or the pad unplugged.
            Press(0);
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }

        /// <summary>
        /// Writes BikeNBat.ini beside the script, with short times and the changes given, and
        /// loads the script.
        /// </summary>
        private void Load(params string[] changes)
        {
            string ini = "[Settings]\nDisableCinematicAndHeadLightButton=True\nUseSetStrength=True\nSetPedsOnFire=True\n"
                + "TimeToCharge=100\nTimeToSetOnFire=100\n[Controls-XBOX360]\nSwingRight=RB\nSwingLeft=LB\n";
            // Each change replaces the whole line of the key before its '='. For example
            // "SwingLeft=" turns "SwingLeft=LB" into an empty binding, and a key that is not in
            // the text changes nothing.
            foreach (string change in changes)
                ini = Regex.Replace(ini, "^" + change.Split('=')[0] + "=.*$", change, RegexOptions.Multiline);
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(typeof(BikeNBat).Assembly.Location), "BikeNBat.ini"), ini);
            script = new BikeNBat();
        }

        private void Press(Buttons buttons)
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState(true, buttons));
        }

        private void Tick(int time)
        {
            // Raises ceil(time / Interval) ticks: with an Interval of 50, Tick(460) raises 10
            // ticks and moves game time 500 ms, and Tick(1) raises exactly one.
            for (int elapsed = 0; elapsed < time; elapsed += script.Interval)
                Host.RaiseTick(script);
        }

        /// <summary>
        /// One tick to get on, the buttons held for holdTime, then released until the strike ends.
        /// </summary>
        private void Swing(Buttons buttons, int holdTime)
        {
            Tick(1);
            Press(buttons);
            Tick(holdTime);
            Press(0);
            // Ticking PedAnimation.Length after release covers a whole strike, since the stub
            // reports an animation as playing for Length ms from its start.
            Tick(PedAnimation.Length);
        }

        [Theory]
        [InlineData("TimeToCharge=soon", "TimeToCharge value in ini file is invalid.")]
        [InlineData("SwingLeft=", "XBOX buttons invalid")]
        [InlineData("SwingRight=Turbo", "XBOX buttons invalid")]
        public void BadSettingOrButtonLeavesTheScriptWithoutInput(string change, string error)
        {
            Load(change);
            Swing(Buttons.RightShoulder, 50);

            Assert.Contains(error, output.ToString());
            Assert.Contains("Rectify the issue", output.ToString());
            Assert.DoesNotContain("PlayAnimation", output.ToString());
        }

        [Fact]
        public void WithoutAPadAtLoadNothingRuns()
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            Load();
            Swing(Buttons.RightShoulder, 50);

            Assert.Equal("", output.ToString());
        }

        [Fact]
        public void GettingOnDisablesTheCinematicButtonAndInTheEpisodesTheHeadlights()
        {
            Game.CurrentEpisode = GameEpisode.TLAD;
            Load();
            Tick(1);

            Assert.Contains("native SET_CINEMATIC_BUTTON_ENABLED 0", output.ToString());
            Assert.Contains("native SET_SUPPRESS_HEADLIGHT_SWITCH 1", output.ToString());
        }

        [Theory]
        [InlineData("CHARIOT", Weapon.Melee_BaseballBat, "Failed to find bike model")]
        [InlineData("PCJ", Weapon.Unarmed, "")]
        public void UnknownBikeOrNoBatStartsNoSwing(string model, Weapon weapon, string message)
        {
            player.EnterAsDriver(new Vehicle(model, true, player.Position));
            player.Weapons.Current.Type = weapon;
            Load("DisableCinematicAndHeadLightButton=False");
            Swing(Buttons.RightShoulder, 50);

            // With an empty message Assert.Contains always passes, so the unarmed row only checks
            // that no animation starts and that the pedestrian keeps 200 health.
            Assert.Contains(message, output.ToString());
            Assert.DoesNotContain("PlayAnimation", output.ToString());
            Assert.Equal(200, pedestrian.Health);
        }

        [Theory]
        [InlineData(Buttons.RightShoulder, "r", 3f)]
        [InlineData(Buttons.LeftShoulder, "l", -3f)]
        public void ShortPressStrikesWeakAndHitsEachTargetOnceASwing(Buttons button, string side, float push)
        {
            Load();
            Swing(button, 50);

            Assert.Contains("PlayAnimation missbike_combat 2_bat_attack_intro_" + side, output.ToString());
            Assert.Contains("PlayAnimation missbike_combat 2_bat_attack_weak_" + side, output.ToString());
            // A weak strike costs the pedestrian 36 health (200 to 164) and the car 10 engine
            // health, and the car's push is a third of the pedestrian's: 1 against 3.
            Assert.Equal(164, pedestrian.Health);
            Assert.Equal(push, pedestrian.Velocity.X);
            Assert.Equal(990f, car.EngineHealth);
            Assert.Equal(push / 3f, car.Velocity.X);
            Assert.Equal(200, farPedestrian.Health);
            Assert.DoesNotContain("START_CHAR_FIRE", output.ToString());

            // A second swing takes another 36 and no more (164 to 128), so each target is hit once
            // a swing, not once a tick.
            Swing(button, 50);
            Assert.Equal(128, pedestrian.Health);
        }

        [Fact]
        public void LongPressStrikesWithPowerAndSetsTheBatAndVictimOnFire()
        {
            Load();
            // Holding 250 ms passes TimeToCharge and TimeToSetOnFire, both 100 in Load's ini,
            // while the 50 ms of the other tests stays below them.
            Swing(Buttons.RightShoulder, 250);

            Assert.Contains("2_bat_attack_powerup_strike_r", output.ToString());
            Assert.Contains("native START_PTFX_ON_OBJ fire_chopper_tail", output.ToString());
            Assert.Contains("native START_CHAR_FIRE " + pedestrian, output.ToString());
            // A power strike costs 72 health, twice the weak loss, and 30 engine health against
            // 10.
            Assert.Equal(128, pedestrian.Health);
            Assert.Equal(970f, car.EngineHealth);
        }

        [Fact]
        public void WithoutSetStrengthTheLossFollowsTheTimeHeld()
        {
            Load("UseSetStrength=False", "SetPedsOnFire=False");
            Swing(Buttons.RightShoulder, 460);

            // The expected values use integer arithmetic: 460 ms held gives 200 - 23 = 177 health,
            // a push of 460 / 200 = 2 and 1000 - 46 = 954 engine health.
            Assert.Equal(200 - 460 / 20, pedestrian.Health);
            Assert.Equal(460 / 200, pedestrian.Velocity.X);
            Assert.Equal(1000f - 460 / 10, car.EngineHealth);
            Assert.DoesNotContain("START_PTFX_ON_OBJ", output.ToString());
            Assert.DoesNotContain("START_CHAR_FIRE", output.ToString());
        }

        [Fact]
        public void LeavingMidSwingClearsItForTheNextSwing()
        {
            Load();
            Tick(1);
            Press(Buttons.RightShoulder);
            Tick(50);
            // Getting off after 50 ms of holding, before release, is expected to cancel the swing:
            // there is no damage even after a full animation's time, and the next swing on the
            // same bike hits as usual.
            player.LeaveVehicle();
            Tick(1);
            Press(0);
            Tick(PedAnimation.Length);
            Assert.Equal(200, pedestrian.Health);

            player.EnterAsDriver(bike);
            Swing(Buttons.RightShoulder, 50);
            Assert.Equal(164, pedestrian.Health);
        }

        [Theory]
        [InlineData("True", GameEpisode.TBOGT, true, true)]
        [InlineData("True", GameEpisode.Base, true, false)]
        [InlineData("False", GameEpisode.TLAD, false, false)]
        public void LeavingRestoresTheButtonsTheSettingTurnedOff(string disable, GameEpisode episode, bool cinematic, bool headlights)
        {
            Game.CurrentEpisode = episode;
            Load("DisableCinematicAndHeadLightButton=" + disable);
            Tick(1);
            player.LeaveVehicle();
            Tick(1);

            Assert.Equal(cinematic, output.ToString().Contains("native SET_CINEMATIC_BUTTON_ENABLED 1"));
            Assert.Equal(headlights, output.ToString().Contains("native SET_SUPPRESS_HEADLIGHT_SWITCH 0"));
        }
    }
}
