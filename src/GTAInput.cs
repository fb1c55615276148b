using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Keys = System.Windows.Forms.Keys;

namespace TalviDex
{
    /// <summary>
    /// Signature shared by every bound action: no arguments and no result, so each keyboard key or
    /// controller combination maps to one parameterless callback.
    /// </summary>
    public delegate void InputDelegate();
    /// <summary>
    /// Holds the keyboard bindings and a per-key down flag. Only keys added by the ini-based
    /// LoadKeys get a down flag, so SetKeyDown and SetKeyUp on other keys do nothing.
    /// </summary>
    public class GTAKeyboard
    {
        /// <param name="controllerParser">Used to mapit all together</param>
        private ControllerParser controllerParser;
        public Dictionary<Keys, InputDelegate> KeyMapping { get { return keyMapping; } }
        private Dictionary<Keys, InputDelegate> keyMapping;
        /// <remarks> some bool which isKeyDown? </remarks>
        private Dictionary<Keys, Boolean> keyDownMap;
        /// <summary> 
        /// get which keys(button commands) are to do what and structure my life to be able to do things sanely
        /// </summary>
        public GTAKeyboard()
        {
            controllerParser = new ControllerParser();
            keyMapping = new Dictionary<Keys, InputDelegate>();
            keyDownMap = new Dictionary<Keys, bool>();
        }

        /// <summary>Firstly parses the Input... then Loads it into the Active Keyboard set</summary>
        /// <param name="iniFile">Get the right ini file dependant on x360 or keyboard</param>
        /// <param name="keys">
        /// a set of string-INI.lines that denote the key-functionality
        /// and a corresponding function to bind the action/functionality
        /// </param>
        /// <returns></returns>
        public bool LoadKeys( IniFile iniFile,params KeyValuePair<string, InputDelegate>[] keys )
        {
            // Any bad entry stops the load at once. Entries added before it stay in keyMapping and
            // keyDownMap, because only the exception paths clear them.
            Keys key;
            try
            {   //foreach input pair e [key] & [value]
                foreach( KeyValuePair<string, InputDelegate> e in keys)
                {   // <- turn e.Key into key currently; assign that to corresponding e.value
                    // A missing ini entry reads back as an empty string, which the parser turns
                    // into Keys.None, so CheckKeyIsValid rejects it and the load returns false.
                    key = controllerParser.StringToKeyboardKey( iniFile.IniReadValue( "Controls-Keyboard", e.Key ) );
                    if( !controllerParser.CheckKeyIsValid( key ) )
                    {
                        return false;
                    }
                    // Add parsed key and delgate to mapping
                    keyMapping.Add( key, e.Value );
                    // Every bound key starts as up. Dictionary.Add throws ArgumentException when
                    // the same key is bound twice, which lands in the handler below.
                    keyDownMap.Add( key, false );
                }
            }
            catch( NullReferenceException )
            {
                GTA.Game.Console.Print("Check iniFile for valid keyboard controls");
                // Both maps are cleared, so a later load does not meet the keys added before the
                // failure.
                keyMapping.Clear();
                keyDownMap.Clear();
                return false;
            }
            catch( System.ArgumentException )
            {
                GTA.Game.Console.Print("Check iniFile for valid keyboard controls OR check you are not passing the same key");
                keyMapping.Clear();
                keyDownMap.Clear();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Takes the key names directly instead of reading them from the ini file. Keys bound here
        /// get no entry in keyDownMap, so their down state is never tracked.
        /// </summary>
        public bool LoadKeys(params KeyValuePair<string, InputDelegate>[] keys)
        {
            Keys key;
            try
            {
                foreach (KeyValuePair<string, InputDelegate> e in keys)
                {
                    key = controllerParser.StringToKeyboardKey(e.Key);
                    if (!controllerParser.CheckKeyIsValid(key))
                    {
                        return false;
                    }
                    // Duplicate keys throw ArgumentException here and clear keyMapping, even
                    // though the message below speaks of a duplicate delegate.
                    keyMapping.Add(key, e.Value);
                }
            }
            catch (NullReferenceException)
            {
                GTA.Game.Console.Print("Check iniFile for valid keyboard controls");
                keyMapping.Clear();
                return false;
            }
            catch (System.ArgumentException)
            {
                GTA.Game.Console.Print("Check iniFile for valid keyboard controls OR check you are not passing the same delegate");
                keyMapping.Clear();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true if any tracked key is currently flagged as down. With no tracked keys it
        /// returns false.
        /// </summary>
        public bool isKeysDown()
        {
            foreach( Keys key in keyDownMap.Keys )
            {
                if( keyDownMap[ key ] )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// An untracked key reads as up, since the lookup failure is swallowed and result keeps its
        /// default of false.
        /// </summary>
        public bool isKeyDown(Keys key)
        {
            bool result = false;
            try
            {
                result = keyDownMap[ key ];
            }
            catch( KeyNotFoundException )
            {
            }
            return result;
        }
        /// <summary>
        /// Keys that were never loaded have no flag, and none is created for them.
        /// </summary>
        public void SetKeyDown(Keys key)
        {
            if( keyDownMap.ContainsKey( key ) )
            {
                keyDownMap[ key ] = true;
            }
        }
        /// <summary>
        /// Same as SetKeyDown: unknown keys are ignored, so only keys loaded from the ini file can
        /// change state.
        /// </summary>
        public void SetKeyUp(Keys key)
        {
            if( keyDownMap.ContainsKey( key ) )
            {
                keyDownMap[ key ] = false;
            }
        }
    }
    /// <summary>
    /// Wraps one XNA gamepad slot. Each binding is an array of buttons that must all be held
    /// together for its action to run.
    /// </summary>
    public class X360Pad
    {
        /// <remarks>
        /// IniFile is supposed to alter control set via iniStuff and ini.lines
        /// it enables user preferences, etcetera etcetera
        /// </remarks>
        private Dictionary<Buttons[], InputDelegate> buttonMapping;

        /// <summary>
        /// The dictionary is keyed by array reference, so two arrays with the same buttons count as
        /// different keys, and looking one up needs the very array that was stored.
        /// </summary>
        public Dictionary<Buttons[], InputDelegate> ButtonMapping { get { return buttonMapping; } }
        /// <summary>will be set to a value between 1 and 4 if connected; stays -1 otherwise</summary>
        private int connectedPort = -1;

        private ControllerParser controllerParser;
        private GamePadState currentState;
        public GamePadState CurrentState{ get{return currentState;} }

        /// <summary>
        /// Ports are numbered 1 to 4 and map to PlayerIndex One to Four. If the pad is not
        /// connected at construction, connectedPort stays -1 and currentState keeps its default,
        /// which is not connected.
        /// </summary>
        public X360Pad(int portToConnect)
        {
            controllerParser = new ControllerParser();
            buttonMapping = new Dictionary<Buttons[], InputDelegate>();
            //if the portToConnect is valid and the GamePad is connected via a switch case: then currentState is assigned, ect.
            switch(portToConnect)
            {
                case 1:
                    GamePadState padState = GamePad.GetState(PlayerIndex.One);
                    if(padState.IsConnected)
                    {
                        currentState = GamePad.GetState(PlayerIndex.One);
                        connectedPort = portToConnect;
                    }
                    break;
                case 2:
                    padState = GamePad.GetState(PlayerIndex.Two);
                    if(padState.IsConnected)
                    {
                        currentState = GamePad.GetState(PlayerIndex.Two);
                        connectedPort = portToConnect;
                    }
                    break;
                case 3:
                    padState = GamePad.GetState(PlayerIndex.Three);
                    if(padState.IsConnected)
                    {
                        currentState = GamePad.GetState(PlayerIndex.Three);
                        connectedPort = portToConnect;
                    }
                    break;
                case 4:
                    padState = GamePad.GetState(PlayerIndex.Four);
                    if(padState.IsConnected)
                    {
                        currentState = GamePad.GetState(PlayerIndex.Four);
                        connectedPort = portToConnect;
                    }
                    break;
                default:
                    GTA.Game.Console.Print("X360Pad : Port "+portToConnect.ToString()+" is not Connected");
                    break;
            }
            
        }
        /// <param name="settings">Handle of User-Preference - specific ini handling</param>
        /// <param name="buttons">the action and the button(s) bound to the action</param>
        /// <returns>if the parsing+current functionality was successful / and the parsing wasn't nulled</returns>
        public bool LoadButtons( IniFile settings ,params KeyValuePair<string, InputDelegate>[] buttons )
        {
            // Stops at the first combination that has an unknown button. Bindings added before it
            // stay in buttonMapping.
            Buttons[] buttonCombo;
            int iteration = 0;
            foreach( KeyValuePair<string, InputDelegate> e in buttons)
            {
                // set ( via Buttons[] ) the return of a parsing of the data ... (I think)
                buttonCombo = controllerParser.MapButtons( settings,"Controls-XBOX360", e.Key );
                for (iteration = 0; iteration < buttonCombo.Length; iteration++)
			    {
                   if(!controllerParser.CheckButtonIsValid(buttonCombo[iteration]))
                        return false;
			    }
                // add the parsing of 'whatever 360 stuff' (controller Buttons as shit) and delegate assigned to that, into buttonMapping
                buttonMapping.Add( buttonCombo, e.Value );
            }
            return true;
        }
        /// <summary>
        /// Takes button arrays directly. Each array is stored by reference, so later changes to it
        /// by the caller change the binding too.
        /// </summary>
        public bool LoadButtons(params KeyValuePair<Buttons[], InputDelegate>[] buttons)
        {
            int iteration = 0;
            foreach( KeyValuePair<Buttons[], InputDelegate> e in buttons)
            {
                for (iteration = 0; iteration < e.Key.Length; iteration++)
                {
                   if(!controllerParser.CheckButtonIsValid(e.Key[iteration]))
                        return false;
                }
                buttonMapping.Add(e.Key, e.Value);
            }
            return true;
        }

        /// <summary>
        /// Refreshes the cached state from the slot chosen at construction. Any port other than 1
        /// to 4 only logs a message and leaves the state unchanged.
        /// </summary>
        private void UpdatePadState()
        {
            switch(connectedPort)
            {
                case 1:
                    currentState = GamePad.GetState(PlayerIndex.One);
                  
                    break;
                case 2:
                    currentState = GamePad.GetState(PlayerIndex.Two);
                    break;
                case 3:
                    currentState = GamePad.GetState(PlayerIndex.Three);
                    break;
                case 4:
                    currentState = GamePad.GetState(PlayerIndex.Four);
                    break;
                default:
                    GTA.Game.Console.Print("X360Pad: Cannot get state of controller");
                    break;
            }
        }
        /// <summary>
        /// Checks the bindings in dictionary order and runs at most one action per call, the first
        /// whose buttons are all down; then it returns true.
        /// </summary>
        public bool UpdateInput()
        {
            bool successfulMapping = false;

            // this is getting the currentState (x360) of the pad
            UpdatePadState();
            if (CurrentState.IsConnected) 
            {
                // this is checking the mapping of this shit...
                foreach (Buttons[] buttonList in buttonMapping.Keys)
                {
                    // Reset for each combination so a result from the one before cannot carry
                    // over.
                    successfulMapping = false;

                    //of the things... it looks like it says "check current state of the key in question"?
                    foreach (Buttons button in buttonList)
                    {   // I believe this is... examining the CurrentState in terms of X360 pad status of the button "button" made above
                        // A single released button fails the whole combination. An empty button
                        // array never sets the flag, so it never fires.
                        if (CurrentState.IsButtonDown(button))
                        {
                            successfulMapping = true;
                        }
                        else
                        {
                            successfulMapping = false;
                            break;
                        }
                    }
                    if (successfulMapping)
                    {
                        //the currentStateMapping? [[button combo]]
                        buttonMapping[ buttonList ].Invoke();
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
