/*
 * Check button and key binding. An action name is looked up in the ini's Controls-XBOX360 or
 * Controls-Keyboard section, parsed and bound to an InputDelegate that counts its calls in fired.
 * X360Pad reads the stub's GamePad on each UpdateInput, and GTAKeyboard holds its bindings in
 * KeyMapping.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TalviDex.Tests
{
    public class InputTests
    {
        private readonly IniFile ini = new IniFile(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini"));
        /// <summary>
        /// Counts calls to Fire during one test; each test runs on a new instance, so the count
        /// starts at 0.
        /// </summary>
        private int fired;

        private void Fire()
        {
            fired++;
        }

        private KeyValuePair<string, InputDelegate> Action(string name)
        {
            return new KeyValuePair<string, InputDelegate>(name, Fire);
        }

        [Fact]
        public void ButtonComboFiresOnlyWhileAllItsButtonsAreDown()
        {
            // Spaces around the combo are expected to be accepted, and the pad built with 2 is
            // driven through PlayerIndex.Two.
            ini.IniWriteValue("Controls-XBOX360", "Swing", " LB,RB ");
            GamePad.SetState(PlayerIndex.Two, new GamePadState(true, 0));
            X360Pad pad = new X360Pad(2);
            Assert.True(pad.LoadButtons(ini, Action("Swing")));

            GamePad.SetState(PlayerIndex.Two, new GamePadState(true, Buttons.LeftShoulder | Buttons.A));
            // LB with A lacks RB, so nothing fires and UpdateInput returns false; with both LB and
            // RB down it fires once.
            Assert.False(pad.UpdateInput());
            GamePad.SetState(PlayerIndex.Two, new GamePadState(true, Buttons.LeftShoulder | Buttons.RightShoulder));
            Assert.True(pad.UpdateInput());
            Assert.Equal(1, fired);

            // Unplugged once and plugged back in, the pad is read again.
            GamePad.SetState(PlayerIndex.Two, new GamePadState(false, 0));
            Assert.False(pad.UpdateInput());
            GamePad.SetState(PlayerIndex.Two, new GamePadState(true, Buttons.LeftShoulder | Buttons.RightShoulder));
            Assert.True(pad.UpdateInput());
            Assert.Equal(2, fired);
        }

        [Fact]
        public void BadButtonNamesFailTheLoad()
        {
            ini.IniWriteValue("Controls-XBOX360", "Lower", "lb");
            ini.IniWriteValue("Controls-XBOX360", "Gap", "A,,B");
            ini.IniWriteValue("Controls-XBOX360", "Unknown", "RB,Turbo");

            // Each fails for a different reason: lower-case "lb", an empty entry between commas,
            // one unknown name among good ones, and "Empty", which was never written.
            foreach (string name in new[] { "Lower", "Gap", "Unknown", "Empty" })
                Assert.False(new X360Pad(1).LoadButtons(ini, Action(name)), name);
        }

        [Fact]
        public void KeysAreBoundFromTheIniOrByName()
        {
            ini.IniWriteValue("Controls-Keyboard", "Swing", "f");
            GTAKeyboard keyboard = new GTAKeyboard();

            Assert.True(keyboard.LoadKeys(ini, Action("Swing")));
            Assert.True(keyboard.LoadKeys(Action("F5")));
            // Calling the bound delegate counts one. SetKeyDown and SetKeyUp only change what is
            // reported as down and are expected not to call it, so fired stays 1.
            keyboard.KeyMapping[Keys.F]();
            keyboard.SetKeyDown(Keys.F);
            keyboard.SetKeyDown(Keys.F5);
            Assert.Equal(1, fired);
            Assert.True(keyboard.isKeyDown(Keys.F));
            Assert.False(keyboard.isKeyDown(Keys.F5));
            Assert.True(keyboard.isKeysDown());
            keyboard.SetKeyUp(Keys.F);
            Assert.False(keyboard.isKeysDown());
        }

        [Fact]
        public void UnknownOrTwiceBoundKeysFailTheLoad()
        {
            ini.IniWriteValue("Controls-Keyboard", "Swing", "Turbo");

            Assert.Equal(Keys.None, new ControllerParser().StringToKeyboardKey("Turbo"));
            Assert.False(new GTAKeyboard().LoadKeys(ini, Action("Swing")));
            Assert.False(new GTAKeyboard().LoadKeys(ini, Action("Missing")));
            GTAKeyboard keyboard = new GTAKeyboard();
            // "A" and "a" name the same key, so the second binding fails the load and nothing of
            // the first binding is kept.
            Assert.False(keyboard.LoadKeys(Action("A"), Action("a")));
            Assert.Empty(keyboard.KeyMapping);

            // A load that failed on a twice-bound key can be retried once the ini is put right.
            ini.IniWriteValue("Controls-Keyboard", "Swing", "F");
            ini.IniWriteValue("Controls-Keyboard", "Other", "f");
            keyboard = new GTAKeyboard();
            Assert.False(keyboard.LoadKeys(ini, Action("Swing"), Action("Other")));
            ini.IniWriteValue("Controls-Keyboard", "Other", "G");
            Assert.True(keyboard.LoadKeys(ini, Action("Swing"), Action("Other")));
        }
    }
}
