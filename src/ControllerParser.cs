using System;
using System.Linq;
using GTA;
using GTA.Native;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
using Keys = System.Windows.Forms.Keys;

namespace TalviDex
{
    /// <summary>
    /// Turns the text of ini values into XNA Buttons and Windows Forms Keys, and checks the
    /// results.
    /// </summary>
    public class ControllerParser
    {
        public ControllerParser()
        {
        }

        /// <param name="iniFile">Gets parsed info;a handle on an IniFile (As in Ini data on disk)</param>
        /// <param name="section">in that IniFile, is the ini.line you're looking for this refers to</param>
        /// <param name="action">in that line you just found, is the action(name thing) you're looking for</param>
        /// <returns>the String, the xb360 interpretation of that string</returns>
        public Buttons[] MapButtons(IniFile iniFile ,string section, string action)
        {
            // Get Buttons from Ini File
            string[] array = CheckForButtonCombo( iniFile.IniReadValue( section, action ).Trim() );
            // Splitting never returns an empty array, so an empty ini value gives one entry "".
            // That entry maps to the invalid marker and fails CheckButtonIsValid.
            Buttons[] buttonArray = new Buttons[array.Count()];
            for (int i = 0; i < array.Count(); i++)
            {
                // Be in array index 'iniFile's in-game Strings
                buttonArray[i] = StringToXboxButton( array[ i ] );
            }
            return buttonArray;
        }

        // alternative overload taking the button string directly
        /// <param name="buttonString">raw info before/after? parsing</param>
        /// <returns>actual Microsoft relevant button Type stuff?</returns>
        public Buttons[] MapButtons(string buttonString)
        {
            string[] array = CheckForButtonCombo( buttonString );
            Buttons[] buttonArray = new Buttons[array.Count()];
            for (int i = 0; i < array.Count(); i++)
            {
                buttonArray[i] = StringToXboxButton(array[ i ]);
            }
            return buttonArray;
        }

        // THIS IS THE PART THAT TRANSLATES IN-GAME FIND PARSE into Microsoft's Button type
        /// <param name="potentialButton">string to be examined, on a stream to evaluatin</param>
        /// <returns>the Xb360 interpretation of the xb360 input</returns>
        public Buttons StringToXboxButton(string potentialButton)
        {
            // (Buttons)(-1) marks an unrecognised name. CheckButtonIsValid tests for exactly this
            // value, so both places must keep it the same.
            Buttons xboxButton = (Buttons)(-1);
            // The match is case-sensitive after trimming. "lb" is rejected, while "LB" and " LB "
            // are both accepted.
            switch (potentialButton.Trim())
            {
                case "LB":
                    xboxButton = Buttons.LeftShoulder;
                    break;
                case "RB":
                    xboxButton = Buttons.RightShoulder;
                    break;
                case "DPAD_UP":
                    xboxButton = Buttons.DPadUp;
                    break;
                case "DPAD_DOWN":
                    xboxButton = Buttons.DPadDown;
                    break;
                case "DPAD_LEFT":
                    xboxButton = Buttons.DPadLeft;
                    break;
                case "DPAD_RIGHT":
                    xboxButton = Buttons.DPadRight;
                    break;
                case "BACK":
                    xboxButton = Buttons.Back;
                    break;
                case "START":
                    xboxButton = Buttons.Start;
                    break;
                case "HOME":
                    xboxButton = Buttons.BigButton;
                    break;
                case "Y":
                    xboxButton = Buttons.Y;
                    break;
                case "X":
                    xboxButton = Buttons.X;
                    break;
                case "B":
                    xboxButton = Buttons.B;
                    break;
                case "A":
                    xboxButton = Buttons.A;
                    break;
                case "LS":
                    xboxButton = Buttons.LeftStick;
                    break;
                case "RS":
                    xboxButton = Buttons.RightStick;
                    break;
                case "LS-Left":
                    xboxButton = Buttons.LeftThumbstickLeft;
                    break;
                case "LS-Up":
                    xboxButton = Buttons.LeftThumbstickUp;
                    break;
                case "LS-Right":
                    xboxButton = Buttons.LeftThumbstickRight;
                    break;
                case "LS-Down":
                    xboxButton = Buttons.LeftThumbstickDown;
                    break;
                case "RS-Left":
                    xboxButton = Buttons.RightThumbstickLeft;
                    break;
                case "RS-Up":
                // "RD-Up" is accepted as a second spelling of RS-Up.
                case "RD-Up":
                    xboxButton = Buttons.RightThumbstickUp;
                    break;
                case "RS-Right":
                    xboxButton = Buttons.RightThumbstickRight;
                    break;
                case "RS-Down":
                    xboxButton = Buttons.RightThumbstickDown;
                    break;
                case "LT":
                    xboxButton = Buttons.LeftTrigger;
                    break;
                case "RT":
                    xboxButton = Buttons.RightTrigger;
                    break;
                default:
                    Game.Console.Print("ControllerParsing : XBOX360 button not recognised, " + potentialButton + ", NOT VALID!");
                    break;
            }
            return xboxButton;
        }

        ///<summary>
        /// Basically is this a simple check for the button state?
        /// </summary>
        ///<param name="button">the button to be examined for errors</param>
        ///<return>is this buton causing errors?</return>
        public bool CheckButtonIsValid(Buttons button)
        {
            if (button == (Buttons)(-1))
            {
                Game.Console.Print("ControllerParsing: Button is invalid! " + button.ToString());
                return false;
            }
            return true;
        }


        /// <summary>
        /// Returns Keys.None when the name cannot be converted, and callers treat None as invalid.
        /// </summary>
        public Keys StringToKeyboardKey(string potentialKey)
        {
            KeysConverter kc = new KeysConverter();
            Keys key = Keys.None;
            try
            {
                // Single characters are upper-cased, so "a" converts like "A".
                if (potentialKey.Length == 1)
                {
                   potentialKey = potentialKey.ToUpper();
                }
                // KeysConverter also accepts combined names such as "Ctrl+A", which give a Keys
                // value with modifier bits set. An unknown name throws ArgumentException or
                // FormatException, caught below; a null input throws NullReferenceException to
                // the caller.
                key = (Keys)kc.ConvertFromString( potentialKey );
            }
            catch(Exception e) when (e is NotSupportedException || e is ArgumentException || e is FormatException)
            {
                Game.Console.Print("ControllerParsing: Keyboard button not recognised, " + potentialKey + ", NOT VALID!");
            }
            return key;
        }

        //checks the valid shit
        public bool CheckKeyIsValid(Keys key)
        {
            if( key == Keys.None )
                return false;
            return true;
        }

        ///<summary>
        /// Splits the input string into the separate buttons of a combo
        ///</summary>
        ///<param name="potentialCombo">string input; comma-separated buttons</param>
        ///<return>array of the button strings</return>
        public string[] CheckForButtonCombo(string potentialCombo)
        {
            // There is no trimming or filtering of empty parts. For "A,,B" the middle entry is "",
            // which later fails button validation.
            return potentialCombo.Split( new char[]{ ',' } );
        }
    }
}
