using System;
using GTA;
using GTA.Native;
using System.Windows.Forms;
using System.Collections.Generic;

namespace TalviDex
{
    public class BikeNBat : GTA.Script
    {
        /// <summary>
        /// Updates the Xbox Controller keys during every game tick
        /// </summary>
        void ControllerInput_Tick(object sender, EventArgs e)
        {
            // When UpdateInput returns false the charge timer is stopped, which makes SwingBat
            // release the bat on its next update.
            if (!pad.UpdateInput())
                if (swingBat.ChargerTimer.isRunning)
                    swingBat.ChargerTimer.Stop();
        }

        X360Pad pad; //Link to the Controller
        SwingBat swingBat;

        public BikeNBat()
        {
            // Ticks every 1 ms so charge timing and hit checks follow the swing closely.
            this.Interval = 1;
            swingBat = new SwingBat(Player.Character);
            pad = new X360Pad(1);
            if (!LoadSettings())
            {
                Game.Console.Print("BikeNBat: There is an error with the ini file settings, if there is no previous error above this message it must be the [Settings]");
                Game.Console.Print("BikeNBat: Rectify the issue, and reloadscripts");
                return;
            }
            // Tick handlers are attached only if a controller is connected at load. Connecting one
            // later needs a script reload.
            if (pad.CurrentState.IsConnected) //checks if controller is connected
            {
                Tick += new EventHandler(ControllerInput_Tick);
                // Input is polled before the swing update each tick, so a released button is seen
                // within the same tick.
                Tick += new EventHandler(swingBat.Update);
            }
        }//end of constructor

        /// <summary>
        /// This subroutine loads the settings and button names from the BikeNBat.ini file (in the script directory)
        /// </summary>
        /// <returns>True upon success, false otherwise</returns>
        bool LoadSettings()
        {
            //----------------------------------
            // OPEN SETTINGS FILE
            //----------------------------------
            int endPathStrLoc = Filename.LastIndexOf(@"\");
            String scriptPath = Filename.Remove(endPathStrLoc);
            IniFile iniset = new IniFile(scriptPath + @"\BikeNBat.ini");

            // Any missing or unreadable setting aborts loading, and the constructor then never
            // attaches the tick handlers.
            if (!iniset.GetValueFromIni(ref swingBat.disableCiniAndHL, "Settings", "DisableCinematicAndHeadLightButton"))
                {
                    return false;
                }

            if (!iniset.GetValueFromIni(ref swingBat.useSetStrength, "Settings", "UseSetStrength"))
                {
                    return false;
                }

            if (!iniset.GetValueFromIni(ref swingBat.setPedsOnFire, "Settings", "SetPedsOnFire"))
                {
                    return false;
                }

            //----------------------------------
            // SET TIMING AND CONTROLLER BUTTONS
            //----------------------------------
            int timeToCharge = 0;

            if (!iniset.GetValueFromIni(ref timeToCharge, "Settings", "TimeToCharge"))
                {
                    return false;
                }

            int timeToSetOnFire = 0;

            if (!iniset.GetValueFromIni(ref timeToSetOnFire, "Settings", "TimeToSetOnFire"))
                {
                    return false;
                }

            // TimeToSetOnFire is added to the charge time by SetTiming, e.g. 1500 and 3500 set
            // fire at 5000 ms held.
            swingBat.SetTiming(timeToCharge, timeToSetOnFire);

            if (!pad.LoadButtons(iniset, new KeyValuePair<string, InputDelegate>("SwingRight", swingBat.SwingRight),
                new KeyValuePair<string, InputDelegate>("SwingLeft", swingBat.SwingLeft)))

            {
                Game.Console.Print("BikeNBat: XBOX buttons invalid");
                return false;
            }
            return true;
        }//end of subroutine LoadSettings

    }//end of class BikeNBat
}//end of namespace TalviDex
