/*
 * Lets a motorbike rider swing a baseball bat at nearby peds and vehicles, and the swing grows
 * stronger while a swing button is held. The host script runs Update on every tick and binds
 * SwingLeft and SwingRight to controller buttons. Those methods start chargerTimer, and the host
 * stops it when the pad's input update returns false. Update then takes a swing through three
 * stages: draw back (intro anim, bat spawned in hand), release (strike anim, collision on, hit
 * checks each tick) and cleanup once the strike anim is 85 percent through. The swing string,
 * drawingBatBack, batIsSwinging and fireEffectID carry this state between ticks.
 */
using System;
using GTA;
using GTA.Euphoria;
using GTA.Native;
using System.Collections;
using System.Collections.Generic;

namespace TalviDex
{
    class SwingBat
    {
        private const string batStrike = "_bat_attack_weak_";
        private const string batPowerUpStrike = "_bat_attack_powerup_strike_";
        private const string batAttackIntro = "_bat_attack_intro_";
        private const string batPowerAttackIntro = "_bat_attack_powerup_intro_";
        private const int FAILEDMSG = -1;

        /// <summary>
        /// Each style's number is the prefix of the animation names in missbike_combat: BATI maps
        /// to fastStyle, so a right power draw plays "2_bat_attack_powerup_intro_r". Failed shares
        /// FAILEDMSG, so checkBikeModel returns it as -1.
        /// </summary>
        public enum AnimStyle { chopperStyle = 4, lowerStyle = 3, fastStyle = 2, normStyle = 1, dirtStyle = 0, Failed = FAILEDMSG, };
        private int timeToCharge;
        private int timeToSetOnFire;
        private AnimationSet bikeCombat;
        private Ped ped;
        /// <summary>
        /// Maps model names to styles; checkBikeModel searches it in order, so names must match the
        /// vehicle's Name exactly.
        /// </summary>
        private KeyValuePair<string, AnimStyle>[] bikeLookup;
        /// <summary>
        /// Indices 0 and 1 are the push and damage multipliers for peds on a normal and a full
        /// charge, and indices 2 and 3 do the same for vehicles. They apply only when
        /// useSetStrength is on.
        /// </summary>
        private int[] BATSTRENGTHS = { 3, 6, 1, 3 };
        /// <summary>
        /// True from release until cleanup, and hit checks run on each tick only while it is set.
        /// </summary>
        private bool batIsSwinging;
        /// <summary>
        /// Set once an intro anim has started. releaseBat plays the strike only while it is set,
        /// and SwingLeft and SwingRight refuse to start while it is.
        /// </summary>
        private bool drawingBatBack;
        private GTA.Object bat;
        private Timer chargerTimer;
        private int bikeAnimNum;
        bool bikeReady;
        /// <summary>
        /// Swing phase: empty when idle, "l" or "r" while charging, and "L" or "R" after release
        /// until cleanup. The change of case makes the release happen only once.
        /// </summary>
        string swing;
        string currentAnim = "";
        /// <summary>
        /// Holds the peds and vehicles already struck during the current swing, so each takes at
        /// most one hit per swing. clearSwingData empties it.
        /// </summary>
        private ArrayList dontHitAgain;
        /// <summary>
        /// Handle of the fire particle effect on the bat, or FAILEDMSG when none is running.
        /// </summary>
        private int fireEffectID = FAILEDMSG;
        public bool useSetStrength;
        public bool disableCiniAndHL;
        public bool setPedsOnFire;
        private Random randNumGen;

        /// <summary>
        /// The fire threshold counts from the start of the charge, not from full charge. With
        /// SetTiming(1500, 3500), a power swing comes after 1500 ms and fire after 5000 ms.
        /// </summary>
        public void SetTiming(int chargeTime, int fireTime)
        {
            this.timeToCharge = chargeTime;
            this.timeToSetOnFire = chargeTime + fireTime;
        }

        #region Properties

        public Timer ChargerTimer
        {
            get { return chargerTimer; }
        }

        public bool BikeReady
        {
            get { return bikeReady; }
            set { bikeReady = value; }
        }
        #endregion

        public SwingBat(Ped pedToSwing)
        {
            this.bikeCombat = new AnimationSet("missbike_combat");
            this.ped = pedToSwing;
            this.bat = null;
            this.batIsSwinging = false;
            this.drawingBatBack = false;
            this.bikeReady = false;
            this.chargerTimer = new Timer();
            this.swing = "";
            this.dontHitAgain = new ArrayList();
            this.randNumGen = new Random();
            // These defaults hold until the host's LoadSettings calls SetTiming again with the ini
            // values.
            this.SetTiming(1500, 3500);
            bikeLookup = new KeyValuePair<string, AnimStyle>[]
            {    
                new KeyValuePair<string, AnimStyle>("ANGEL", AnimStyle.normStyle), 
                new KeyValuePair<string, AnimStyle>("BATI", AnimStyle.fastStyle),
                new KeyValuePair<string, AnimStyle>("DAEMON", AnimStyle.normStyle),
                new KeyValuePair<string, AnimStyle>("DIABO", AnimStyle.chopperStyle), 
                new KeyValuePair<string, AnimStyle>("DOUBLE2", AnimStyle.fastStyle), 
                new KeyValuePair<string, AnimStyle>("HAKUCH", AnimStyle.fastStyle),
                new KeyValuePair<string, AnimStyle>("HAKUCH2", AnimStyle.fastStyle),
                new KeyValuePair<string, AnimStyle>("HEXER", AnimStyle.chopperStyle),
                new KeyValuePair<string, AnimStyle>("INNOV", AnimStyle.chopperStyle),
                new KeyValuePair<string, AnimStyle>("LYCAN", AnimStyle.chopperStyle),
                new KeyValuePair<string, AnimStyle>("NIGHTBL", AnimStyle.chopperStyle), 
                new KeyValuePair<string, AnimStyle>("REVENANT", AnimStyle.chopperStyle), 
                new KeyValuePair<string, AnimStyle>("WAYFAR", AnimStyle.normStyle),  
                new KeyValuePair<string, AnimStyle>("WOLFS", AnimStyle.chopperStyle), 
                new KeyValuePair<string, AnimStyle>("AKUMA", AnimStyle.fastStyle), 
                new KeyValuePair<string, AnimStyle>("BATI2", AnimStyle.fastStyle), 
                new KeyValuePair<string, AnimStyle>("DOUBLE", AnimStyle.fastStyle), 
                new KeyValuePair<string, AnimStyle>("POLICEB", AnimStyle.chopperStyle),
                new KeyValuePair<string, AnimStyle>("VADER", AnimStyle.fastStyle),
                new KeyValuePair<string, AnimStyle>("BOBBER", AnimStyle.chopperStyle),
                new KeyValuePair<string, AnimStyle>("FAGGIO", AnimStyle.lowerStyle),  
                new KeyValuePair<string, AnimStyle>("HELLFURY", AnimStyle.chopperStyle), 
                new KeyValuePair<string, AnimStyle>("NRG900", AnimStyle.fastStyle),
                new KeyValuePair<string, AnimStyle>("PCJ", AnimStyle.fastStyle), 
                new KeyValuePair<string, AnimStyle>("SANCHEZ", AnimStyle.dirtStyle),
                new KeyValuePair<string, AnimStyle>("ZOMB", AnimStyle.normStyle), 
            };
        }

        /// <summary>
        /// While the ped is in a vehicle, setup is retried on each tick until it succeeds; after
        /// that, the swing logic runs only when the ped is the driver, and a passenger gets
        /// nothing. Leaving the vehicle after setup resets everything once, because clearCompletely
        /// clears bikeReady.
        /// </summary>
        public void Update(object sender, EventArgs e)
        {

            if (ped.CurrentVehicle != null)
            {
                if (!BikeReady)
                {
                    pedGotOnBike();
                }
                else if (ped == ped.CurrentVehicle.GetPedOnSeat(VehicleSeat.Driver))
                {
                    // This runs on every tick, so the buttons stay disabled for the whole ride
                    // when the setting is on.
                    disableCineAndHeadlightButton();
                    updateSwing();
                }
            }
            else if (bikeReady)
            {
                clearCompletely();
            }
        }


        private void pedGotOnBike()
        {
            // For a non-bike, or if getBikeAnims fails, bikeReady stays false and Update tries
            // again on the next tick, for example after the player switches to the bat.
            if (ped.CurrentVehicle.Model.isBike)
            {
                bikeReady = getBikeAnims();
                if (bikeReady)
                {
                    disableCineAndHeadlightButton();
                }
            }
        }

        private void updateSwing()
        {

            // Draws back while the button is held. The idle check and the weak strike test stop a
            // new intro from cutting into an action already under way. currentAnim is refreshed on
            // each tick, so it ends up naming the last intro reached, normal or power.
            if (chargerTimer.isRunning && ped.isIdle && !ped.Animation.isPlaying(bikeCombat, bikeAnimNum + batStrike + swing))
            {
                currentAnim = drawBackBat(swing, chargerTimer.ElapsedTime);
            }

            if (swing == "l" || swing == "r")
            {
                // A stopped timer means the button was let go, so the bat is released once and
                // swing is uppercased to skip this block on later ticks.
                if (!chargerTimer.isRunning)
                {
                    currentAnim = releaseBat(swing, currentAnim);
                    swing = swing.ToUpper();
                }
            }

            if (batIsSwinging)
            {
                checkEntitiesAreWithinRange();
            }

            if (swing == "R" || swing == "L")
            {
                // The swing counts as finished once the strike anim is 85 percent through; cleanup
                // then deletes the bat and frees the ped for the next swing.
                if (ped.Animation.GetCurrentAnimationTime(bikeCombat, currentAnim) > 0.85f)
                {
                    clearSwingData();
                }
            }
        }

        private bool getBikeAnims()
        {

            // Both conditions are required, so the bat must be the current weapon; otherwise setup
            // is retried on later ticks.
            if (ped.CurrentVehicle.Model.isBike && ped.Weapons.Current.Type == Weapon.Melee_BaseballBat)
            {
                bikeAnimNum = checkBikeModel(ped.CurrentVehicle.Name);

                if (bikeAnimNum == FAILEDMSG)
                {
                    Game.Console.Print("BikeNBat: Failed to find bike model in lookup table, unable to use anims");
                    return false;
                }
                return true;
            }
            return false;
        }

        private int checkBikeModel(string modelName)
        {
            for (int i = 0; i < this.bikeLookup.Length; i++)
            {
                KeyValuePair<string, AnimStyle> kvp = bikeLookup[i];
                // The comparison is exact and case-sensitive, and the first match wins.
                if (kvp.Key == modelName)
                {
                    return (int)kvp.Value;
                }
            }
            return (int)AnimStyle.Failed;
        }

        private string drawBackBat(string direction, int timeElapsed)
        {

            string batAnim = bikeAnimNum + batAttackIntro + direction;

            // Below timeToCharge the normal intro plays and the bat is spawned in hand.
            // createBaseballBat returns early once a bat exists, so calling it on every tick
            // creates only one bat.
            if (timeElapsed < timeToCharge)
            {
                createBaseballBat(this.ped, direction);
                batAnim = bikeAnimNum + batAttackIntro + direction;
            }
            else
            {
                batAnim = bikeAnimNum + batPowerAttackIntro + direction;
                // The fire effect starts only once per swing, because fireEffectID is reset to
                // -1 only in clearSwingData.
                if (timeElapsed > timeToSetOnFire && fireEffectID == FAILEDMSG && setPedsOnFire)
                {
                    fireEffectID = Function.Call<int>("START_PTFX_ON_OBJ", "fire_chopper_tail", bat, 0.1f, direction == "l" ? 0.0f : 0.01f, 0.5f, 0f, 0f, 0f, 0.15f);
                    SoundEvents.PlayAudioEventFromObject("MOLOTOV_WOOF_NEAR1", bat);
                }
            }

            // The anim is started only when it is not already playing, for example once on the
            // switch from the normal to the power intro, and never without a bat. Setting
            // drawingBatBack here is what later lets releaseBat strike.
            if (!ped.Animation.isPlaying(bikeCombat, batAnim) && this.bat != null)
            {
                drawingBatBack = true;
                ped.Task.PlayAnimation(bikeCombat, batAnim, 4f, AnimationFlags.Unknown06);
            }
            return batAnim;
        }

        private string releaseBat(string direction, string anim)
        {
            string batAnim = "";

            // Picks the strike that matches the last intro: "2_bat_attack_powerup_intro_r" becomes
            // "2_bat_attack_powerup_strike_r", and any other intro gives the weak strike.
            if (anim.Contains(batPowerAttackIntro))
            {
                batAnim = bikeAnimNum + batPowerUpStrike + direction;
            }
            else
            {
                batAnim = bikeAnimNum + batStrike + direction;
            }

            // Without a drawn-back bat no strike plays and batIsSwinging stays false, so no hits
            // are checked. Bat collision is switched on only here, at release.
            if (!ped.Animation.isPlaying(bikeCombat, batAnim) && drawingBatBack)
            {
                ped.Task.PlayAnimation(bikeCombat, batAnim, 4f);
                enableBatCollision();
                drawingBatBack = false;
                batIsSwinging = true;
                SoundEvents.PlayAudioEventFromObject("BASEBALLBAT_SWIPE\u0081\u0081", bat);
            }
            return batAnim;
        }

        private void checkEntitiesAreWithinRange()
        {
            // One sideways vector per tick serves both the ped check and the vehicle check; its
            // sign is flipped for left swings.
            Vector3 rightVec = getRightVector(ped.Direction);

            checkPedIsWithinSwingRange(rightVec);
            checkVehicleIsWithinRange(rightVec);
        }

        private void checkPedIsWithinSwingRange(Vector3 pedRightVec)
        {
            foreach (Ped p in World.GetAllPeds())
            {
                // Skips the rider, anyone sharing the rider's vehicle and anyone already struck
                // this swing. Peds in non-bike vehicles are skipped below, so only peds on foot or
                // on bikes can be hit.
                if (p != null && p != this.ped && bat != null && !dontHitAgain.Contains(p) && p.CurrentVehicle != ped.CurrentVehicle)
                {
                    if (p.CurrentVehicle != null)
                    {
                        if (!p.CurrentVehicle.Model.isBike)
                        {
                            continue;
                        }
                    }
                    if (p.isTouching(bat))
                    {
                        dontHitAgain.Add(p);

                        // Next(3) yields 0 to 2, so each of the three reactions has an equal
                        // chance.
                        int rand = randNumGen.Next(3);

                        switch (rand)
                        {
                            case 0: p.Task.FightAgainst(ped); break;
                            case 1: p.Task.HandsUp(2000); break;
                            case 2: p.Task.FleeFromChar(ped); break;
                        }

                        p.Euphoria.BeingShot.Start(2000);
                        if (useSetStrength)
                        {
                            // With fixed strength, a ped hit before timeToCharge is pushed by 3
                            // times the right vector and loses 3 * 12 = 36 health; after
                            // timeToCharge it is pushed 6 times and loses 72.
                            p.Velocity += (swing == "L" ? pedRightVec * -1 : pedRightVec) * ((chargerTimer.ElapsedTime < timeToCharge) ? BATSTRENGTHS[0] : BATSTRENGTHS[1]);
                            p.Health -= ((chargerTimer.ElapsedTime < timeToCharge) ? BATSTRENGTHS[0] : BATSTRENGTHS[1]) * 12;
                        }
                        else
                        {
                            // Scaled strength divides the elapsed charge as integers: at 1000 ms
                            // the push is 5 times the right vector and the ped loses 50 health.
                            // Under 200 ms there is no push.
                            p.Velocity += (swing == "L" ? pedRightVec * -1 : pedRightVec) * (chargerTimer.ElapsedTime / 200);
                            p.Health -= chargerTimer.ElapsedTime / 20;
                        }

                        // Setting the ped on fire needs both the setting and a charge past
                        // timeToSetOnFire, which is 5000 ms with the defaults.
                        if (chargerTimer.ElapsedTime > timeToSetOnFire && setPedsOnFire)
                        {
                            Function.Call("START_CHAR_FIRE", p);
                        }
                        Function.Call("TRIGGER_PTFX", "blood_melee_blunt", bat.Position.X, bat.Position.Y, bat.Position.Z, 0f, 0f, 0f, 1f);
                        SoundEvents.PlayAudioEventFromObject("BASEBALLBAT_TO_FACE", bat);
                    }
                }
            }
        }

        private void checkVehicleIsWithinRange(Vector3 pedRightVec)
        {

            foreach (Vehicle v in World.GetAllVehicles())
            {
                // The rider's own vehicle is excluded, and dontHitAgain keeps each vehicle to one
                // hit per swing.
                if (v != null && v != this.ped.CurrentVehicle && bat != null && !dontHitAgain.Contains(v))
                {
                    if (Function.Call<bool>("IS_VEHICLE_TOUCHING_OBJECT", v, bat))
                    {
                        dontHitAgain.Add(v);
                        if (useSetStrength)
                        {
                            // With fixed strength, vehicles get a push of 1 and engine damage of
                            // 10 below timeToCharge, and a push of 3 and damage of 30 above it.
                            v.Velocity += (swing == "L" ? pedRightVec * -1 : pedRightVec) * ((chargerTimer.ElapsedTime < timeToCharge) ? BATSTRENGTHS[2] : BATSTRENGTHS[3]);
                            v.EngineHealth -= ((chargerTimer.ElapsedTime < timeToCharge) ? BATSTRENGTHS[2] : BATSTRENGTHS[3]) * 10;
                        }
                        else
                        {
                            v.Velocity += (swing == "L" ? pedRightVec * -1 : pedRightVec) * (chargerTimer.ElapsedTime / 200);
                            // Engine damage divides by 10 rather than 20, so a 1000 ms charge
                            // removes 100 engine health.
                            v.EngineHealth -= (chargerTimer.ElapsedTime / 10);
                        }

                        Function.Call("TRIGGER_PTFX", "break_sparks", bat.Position.X, bat.Position.Y, bat.Position.Z, 0f, 0f, 0f, 1f);
                        SoundEvents.PlayAudioEventFromVehicle("COLLISIONS_COLLISIONS_HOLLOW_METAL_PANEL_2_1", v);

                        // Next(4) gives four equal cases, and case 3 leaves the vehicle as it is.
                        // Window indices range from 0 to 6 and door indices from 0 to 5.
                        int rand = randNumGen.Next(4);

                        switch (rand)
                        {
                            case 0:
                                Function.Call("SMASH_CAR_WINDOW", v, randNumGen.Next(7));
                                break;
                            case 1:
                                Function.Call("OPEN_CAR_DOOR", v, randNumGen.Next(6));
                                break;
                            case 2:
                                Function.Call("BREAK_CAR_DOOR", v, randNumGen.Next(6), true);
                                break;
                            case 3:
                                break;
                        }

                        // Next(3) > 1 holds only for 2, so one hit in three turns an existing
                        // driver hostile to the player.
                        if (randNumGen.Next(3) > 1)
                        {
                            Ped driver = v.GetPedOnSeat(VehicleSeat.Driver);
                            if (driver != null && driver.Exists())
                            {
                                driver.WillUseCarsInCombat = true;
                                driver.ChangeRelationship(RelationshipGroup.Player, Relationship.Hate);
                                driver.FleeByVehicle(v);
                            }
                        }
                    }
                }
            }
        }

        private void createBaseballBat(Ped attachObjToPed, string direction)
        {
            // Only one bat exists at a time, which lets drawBackBat call this method on every
            // tick.
            if (bat != null && bat.Exists())
            {
                return;
            }

            Bone boneToAttachTo;
            Vector3 offSet;
            Vector3 rotation;
            // Left swings hold the bat in the left hand and right swings in the right hand, each
            // with its own offset and rotation.
            if (direction == "l")
            {
                offSet = new Vector3(-0.02f, -0.015f, 0f);
                rotation = new Vector3(3.0f, -0.3f, 0.5f);
                boneToAttachTo = Bone.LeftHand;
            }
            else
            {
                offSet = new Vector3(-0.015f, -0.015f, 0f);
                rotation = new Vector3(0f, 0.3f, 0f);
                boneToAttachTo = Bone.RightHand;
            }

            // On a NullReferenceException the method just returns. If bat is still null,
            // drawBackBat plays no intro.
            try
            {
                bat = World.CreateObject("w_bat", attachObjToPed.Position);
                bat.AttachToPed(attachObjToPed, boneToAttachTo, offSet, rotation);
            }
            catch (System.NullReferenceException)
            {
                return;
            }
        }

        private void deleteBat()
        {
            if (bat != null && bat.Exists())
            {
                bat.Delete();
                // Nulling the field lets createBaseballBat spawn a new bat on the next swing.
                bat = null;
            }
        }

        private void enableBatCollision()
        {
            if (bat != null && bat.Exists())
            {
                bat.Collision = true;
            }
        }

        /// <summary>
        /// Ends one swing and returns each per-swing field to its idle value, so SwingLeft and
        /// SwingRight accept the next press. The timer is not touched here.
        /// </summary>
        private void clearSwingData()
        {
            this.currentAnim = "";
            this.dontHitAgain.Clear();
            deleteBat();
            batIsSwinging = false;
            drawingBatBack = false;
            ped.BlockGestures = false;
            ped.BlockPermanentEvents = false;
            swing = "";

            Function.Call("STOP_PTFX", this.fireEffectID);
            // Resetting this to FAILEDMSG is what lets drawBackBat start the fire again on the
            // next swing.
            this.fireEffectID = FAILEDMSG;
        }

        /// <summary>
        /// Runs when the ped leaves the vehicle. The cinematic and headlight buttons are restored
        /// when the settings disabled them while riding.
        /// </summary>
        private void clearCompletely()
        {
            clearSwingData();
            bikeReady = false;
            // A timer left running would make SwingLeft and SwingRight refuse every later press,
            // because both require it to be stopped.
            chargerTimer.Stop();
            if (disableCiniAndHL)
            {
                Function.Call("SET_CINEMATIC_BUTTON_ENABLED", 1);
                // Headlight suppression is changed only in the TLAD and TBOGT episodes, while the
                // cinematic button is restored in any episode.
                if (GameEpisode.TLAD == Game.CurrentEpisode || GameEpisode.TBOGT == Game.CurrentEpisode)
                {
                    Function.Call("SET_SUPPRESS_HEADLIGHT_SWITCH", 0);
                }
            }
        }

        private void disableCineAndHeadlightButton()
        {
            if (disableCiniAndHL)
            {
                Function.Call("SET_CINEMATIC_BUTTON_ENABLED", 0);
                if (GameEpisode.TLAD == Game.CurrentEpisode || GameEpisode.TBOGT == Game.CurrentEpisode)
                {
                    Function.Call("SET_SUPPRESS_HEADLIGHT_SWITCH", 1);
                }
            }
        }

        public void SwingLeft()
        {
            // A charge starts only when the rider is the driver of a ready bike and no swing is
            // under way, so presses during a draw, charge or strike are ignored.
            if (ped.CurrentVehicle != null && this.bikeReady && !drawingBatBack && !this.chargerTimer.isRunning && !this.batIsSwinging && ped == ped.CurrentVehicle.GetPedOnSeat(VehicleSeat.Driver))
            {
                this.chargerTimer.Start();
                this.swing = "l";
            }
        }

        public void SwingRight()
        {
            // Uses the same guard as SwingLeft; only the direction letter differs.
            if (ped.CurrentVehicle != null && this.bikeReady && !drawingBatBack && !this.chargerTimer.isRunning && !this.batIsSwinging && ped == ped.CurrentVehicle.GetPedOnSeat(VehicleSeat.Driver))
            {
                this.chargerTimer.Start();
                this.swing = "r";
            }
        }

        /// <summary>
        /// Gets the right vector based on the forvector using -Z as up
        /// </summary>
        /// <param name="forward">The forward vector to use as center for perpendicular calculation</param>
        /// <returns>A Vector3 representing the right of the forward vector</returns>
        private Vector3 getRightVector(Vector3 forward)
        {
            // With up as (0, 0, -1), a forward of (0, 1, 0) gives Cross(up, forward) = (1, 0, 0),
            // a horizontal vector at right angles to the heading.
            return getRightVector(forward, new Vector3(0, 0, -1));
        }

        /// <summary>
        /// Gets the right vector based on the forward vector and assumed up
        /// </summary>
        /// <param name="forward">The forward vector to use as center for perpendicular calculation</param>
        /// <param name="up">The Up vector to use as the second center for perpendicular calculation</param>
        /// <returns>A Vector3 representing the right of the forward vector</returns>
        private Vector3 getRightVector(Vector3 forward, Vector3 up)
        {
            up.Normalize();
            forward.Normalize();

            // Both inputs are normalized first, and the cross product is normalized again because
            // its length shrinks as forward tilts toward the vertical.
            Vector3 right = Vector3.Cross(up, forward);
            right.Normalize();
            return right;
        }
    }
}
