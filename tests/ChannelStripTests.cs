using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using StandInUnit;
using Xunit;

namespace RMP_8.Tests
{
    /// <summary>
    /// The channel-strip jobs, connected to the stand-in unit: unit tabs, switches, gain, channel
    /// name, identify and panel lock.
    /// </summary>
    public class ChannelStripTests
    {
        /// <summary>
        /// Tab colours the tests expect. Selected marks the chosen tab of the connected unit, and
        /// SelectedIdle the chosen tab of the second unit, which DiscoverAndConnect leaves
        /// unconnected. Connected marks a connected tab that is not chosen, and NameIdle a channel
        /// name with identify off.
        /// </summary>
        static readonly Color Selected = Color.FromArgb(141, 194, 37);
        static readonly Color SelectedIdle = Color.FromArgb(249, 168, 25);
        static readonly Color Connected = Color.FromArgb(70, 97, 19);
        static readonly Color NameIdle = Color.FromArgb(64, 63, 59);

        [Fact]
        public void SelectingUnitTabRedrawsThatUnitsStateAndColours()
        {
            // Two units answer discovery but only the first is connected, so tab 1 holds a found
            // but idle unit and tab 2 has no unit at all.
            using (new Units("Alpha", "Beta"))
            using (var driver = new FormDriver())
            {
                driver.DiscoverAndConnect();
                Button[] tabs = driver.Get<Button[]>("bUnitID");
                Button[] switches48V = driver.Get<Button[]>("b48V");
                KnobControl.KnobControl[] knobs = driver.Get<KnobControl.KnobControl[]>("lGain");
                TextBox[] names = driver.Get<TextBox[]>("txtChannel");
                driver.Click("b48V", 1);
                driver.Type(driver.Get<TextBox[]>("lGainText")[1], "20");
                // The name box stays read-only until a Ctrl-click, so the click must come before
                // the new name is typed.
                driver.CtrlClick(names[1]);
                driver.Type(names[1], "Lead");

                // Unit 1 has no stored changes, so its strip shows defaults: the switch off, gain
                // 0, and the one-based default name for channel index 1.
                driver.Click("bUnitID", 1);
                Assert.Equal(new[] { Connected, SelectedIdle, Color.Gray }, tabs.Take(3).Select(t => t.BackColor));
                Assert.Equal(Color.Gray, switches48V[1].BackColor);
                Assert.Equal(0, knobs[1].Value);
                Assert.Equal("Channel 2", names[1].Text);

                // Returning to unit 0 must redraw the strip from the values kept for that unit,
                // not from what the controls last showed.
                driver.Click("bUnitID", 0);
                Assert.Equal(new[] { Selected, Color.Gray, Color.Gray }, tabs.Take(3).Select(t => t.BackColor));
                Assert.Equal(Color.Green, switches48V[1].BackColor);
                Assert.Equal(20, knobs[1].Value);
                Assert.Equal("Lead", names[1].Text);
            }
        }

        [Fact]
        public void ChannelSwitchesFlipColourAndSendOneSetEach()
        {
            using (new Units("Alpha"))
            using (var driver = new FormDriver())
            {
                driver.DiscoverAndConnect();
                // Each entry holds the button array's field name, the address suffix in the set
                // line, and the colour the switch takes when on. Polarity and gain compensation
                // have their own colours.
                var switches = new[]
                {
                    ("b48V", "48VOn", Color.Green), ("bPad", "PadOn", Color.Green), ("bHPF", "HPFOn", Color.Green),
                    ("bPol", "PolOn", Color.Coral), ("bGC", "GainCmpOn", Color.Aquamarine), ("bLine", "Line", Color.Green),
                };
                foreach (var (buttons, address, on) in switches)
                {
                    Button button = driver.Get<Button[]>(buttons)[3];
                    // Answered also requires that the set line was sent exactly once, so a click
                    // that sends twice fails here.
                    driver.Click(buttons, 3);
                    Assert.Equal(on, button.BackColor);
                    Assert.True(driver.Answered("set IO:Current/InCh/" + address + " 3 0 1"), address);
                    Assert.Equal("OK get IO:Current/InCh/" + address + " 3 0 1", FormDriver.Ask("127.0.0.2", "get IO:Current/InCh/" + address + " 3 0"));
                    // The second click turns the switch off and must send the 0 form of the same
                    // line.
                    driver.Click(buttons, 3);
                    Assert.Equal(Color.Gray, button.BackColor);
                    Assert.True(driver.Answered("set IO:Current/InCh/" + address + " 3 0 0"), address);
                }
            }
        }

        [Fact]
        public void GainCompensationCopiesGainAndLineClampsGainWithoutItsOwnSet()
        {
            using (new Units("Alpha"))
            using (var driver = new FormDriver())
            {
                driver.DiscoverAndConnect();
                // While compensation is on, channel 5's compensation box copies the gain; when it
                // is off, the box shows two dashes.
                TextBox compensation = driver.Get<TextBox[]>("lGCText")[5];
                KnobControl.KnobControl knob = driver.Get<KnobControl.KnobControl[]>("lGain")[5];
                driver.Type(driver.Get<TextBox[]>("lGainText")[5], "45");
                driver.Click("bGC", 5);
                Assert.Equal("45", compensation.Text);
                driver.Click("bGC", 5);
                Assert.Equal("--", compensation.Text);

                // Line mode lowers the knob's maximum to 30 and the gain of 45 is expected to fall
                // to 30. That clamp must send no HAGain set of its own, which is checked against
                // every log line and not only sent ones.
                driver.Click("bLine", 5);
                Assert.True(driver.Answered("set IO:Current/InCh/Line 5 0 1"));
                Assert.Equal(30, knob.Maximum);
                Assert.Equal(30, knob.Value);
                Assert.DoesNotContain(driver.Log, l => l.Contains("HAGain 5 0 30"));
            }
        }

        [Fact]
        public void TurningKnobSendsGainInOneDecibelSteps()
        {
            using (new Units("Alpha"))
            using (var driver = new FormDriver())
            {
                driver.DiscoverAndConnect();
                KnobControl.KnobControl knob = driver.Get<KnobControl.KnobControl[]>("lGain")[0];
                // Each PageUp goes through the stub knob's LargeChange, yet the form is expected
                // to move the value by one per press, ending at 3.
                for (int i = 0; i < 3; i++)
                    driver.Raise(knob, "OnKeyDown", new KeyEventArgs(Keys.PageUp));
                Assert.Equal(3, knob.Value);
                Assert.True(driver.Logged("Processing : OK set IO:Current/InCh/HAGain 0 0 3"));
                // Sent lines end in a newline, so each is trimmed before its last word, the gain,
                // is taken. Distinct lets a value be sent more than once, but the order must still
                // be 1, 2, 3.
                Assert.Equal(new[] { "1", "2", "3" }, driver.Log.Where(l => l.StartsWith("Sending : set IO:Current/InCh/HAGain 0 0 ")).Select(l => l.Trim().Split(' ').Last()).Distinct());
            }
        }

        [Fact]
        public void TypedGainJumpsWithinRangeAndBadEntryRestoresShownValue()
        {
            using (new Units("Alpha"))
            using (var driver = new FormDriver())
            {
                driver.DiscoverAndConnect();
                TextBox box = driver.Get<TextBox[]>("lGainText")[2];
                KnobControl.KnobControl knob = driver.Get<KnobControl.KnobControl[]>("lGain")[2];
                // Typed gains are clamped to 0..60, so 75 gives 60 and -4 gives 0.
                driver.Type(box, "75");
                Assert.Equal(60, knob.Value);
                Assert.True(driver.Answered("set IO:Current/InCh/HAGain 2 0 60"));
                driver.Type(box, "-4");
                Assert.Equal(0, knob.Value);
                // A fractional entry is rounded for both display and sending: 12.5 becomes 13.
                driver.Type(box, "12.5");
                Assert.Equal("13", box.Text);
                Assert.Equal(13, knob.Value);
                Assert.True(driver.Answered("set IO:Current/InCh/HAGain 2 0 13"));
                // Text that is not a number, and an empty box, both put back the last shown value.
                driver.Type(box, "abc");
                Assert.Equal("13", box.Text);
                driver.Type(box, "");
                Assert.Equal("13", box.Text);
                // With Line on the range tops out at 30, so a typed 45 is clamped to 30.
                driver.Click("bLine", 2);
                driver.Type(box, "45");
                Assert.Equal(30, knob.Value);
            }
        }

        [Fact]
        public void ClickingKnobHighlightsItAlone()
        {
            // No units are started, because the highlight is local display state.
            using (var driver = new FormDriver())
            {
                KnobControl.KnobControl[] knobs = driver.Get<KnobControl.KnobControl[]>("lGain");
                driver.Click(knobs[2]);
                Assert.Equal(Color.LightGreen, knobs[2].knobBackColor);
                // The highlight moves: the newly clicked knob turns light green and the previous
                // one returns to grey 96, 96, 96.
                driver.Click(knobs[5]);
                Assert.Equal(Color.LightGreen, knobs[5].knobBackColor);
                Assert.Equal(Color.FromArgb(96, 96, 96), knobs[2].knobBackColor);
            }
        }

        [Fact]
        public void ChannelNameEditsOnCtrlClickAndSendsOnEnter()
        {
            using (new Units("Alpha"))
            using (var driver = new FormDriver())
            {
                driver.DiscoverAndConnect();
                TextBox name = driver.Get<TextBox[]>("txtChannel")[2];
                // Ctrl-click unlocks the box, and Enter then sends the name and locks the box
                // again.
                driver.CtrlClick(name);
                Assert.False(name.ReadOnly);
                driver.Type(name, "Lead Vox");
                // Spaces become underscores both in the box and in the sent set line.
                Assert.Equal("Lead_Vox", name.Text);
                Assert.True(name.ReadOnly);
                Assert.True(driver.Answered("set IO:Current/InCh/ChnName 2 0 Lead_Vox"));

                // An empty name is not sent, and the previous name stays.
                driver.CtrlClick(name);
                driver.Type(name, "");
                Assert.Equal("Lead_Vox", name.Text);

                // Leaving the box without Enter drops the edit and relocks it; OnLeave is raised
                // directly rather than by moving focus.
                driver.CtrlClick(name);
                name.Text = "Temp";
                driver.Raise(name, "OnLeave", System.EventArgs.Empty);
                Assert.Equal("Lead_Vox", name.Text);
                Assert.True(name.ReadOnly);
            }
        }

        [Fact]
        public void IdentifiedFirstChannelIsShownAgainAfterSwitchingTabs()
        {
            // Even without a connection, identify state is kept separately for each unit tab.
            using (var driver = new FormDriver())
            {
                TextBox[] names = driver.Get<TextBox[]>("txtChannel");
                driver.Click(names[0]);
                driver.Click("bUnitID", 1);
                // On unit 1's tab the first channel is not marked, and on returning to unit 0 its
                // green identify mark is drawn again.
                Assert.NotEqual(Color.Green, names[0].BackColor);
                driver.Click("bUnitID", 0);
                Assert.Equal(Color.Green, names[0].BackColor);
            }
        }

        [Fact]
        public void IdentifyOneChannelAtATimeThenDeviceAndPanelLock()
        {
            using (new Units("Alpha"))
            using (var driver = new FormDriver())
            {
                driver.DiscoverAndConnect();
                TextBox[] names = driver.Get<TextBox[]>("txtChannel");
                // Only one channel identifies at a time, so choosing channel 4 first sends the off
                // line for channel 1.
                driver.Click(names[1]);
                Assert.True(driver.Answered("set IO:Event/InCh/Identify 1 0 1"));
                driver.Click(names[4]);
                Assert.True(driver.Answered("set IO:Event/InCh/Identify 1 0 0"));
                Assert.True(driver.Answered("set IO:Event/InCh/Identify 4 0 1"));
                Assert.Equal(new[] { NameIdle, Color.Green }, new[] { names[1].BackColor, names[4].BackColor });

                // Device identify first turns off the active channel identify, then switches the
                // device's own identify on.
                driver.Click("btnIdentify");
                Assert.True(driver.Answered("set IO:Event/InCh/Identify 4 0 0"));
                Assert.True(driver.Answered("set IO:Event/Dev/Identify 0 0 1"));
                Assert.Equal(NameIdle, names[4].BackColor);
                Assert.Equal(Color.SpringGreen, driver.Get<Button>("btnIdentify").BackColor);

                Button panelLock = driver.Get<Button>("bFPLock");
                // Each click toggles the panel lock, sending 1 then 0 and turning the button green
                // then grey.
                driver.Click("bFPLock");
                Assert.True(driver.Answered("set IO:Event/Dev/FPLock 0 0 1"));
                Assert.Equal(Color.Green, panelLock.BackColor);
                driver.Click("bFPLock");
                Assert.True(driver.Answered("set IO:Event/Dev/FPLock 0 0 0"));
                Assert.Equal(Color.Gray, panelLock.BackColor);
            }
        }
    }
}
