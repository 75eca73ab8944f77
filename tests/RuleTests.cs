/*
 * Feeds received text straight into Form1's ParseReceivedLine together with a unit index, then
 * checks the controls and the arrays indexed by unit and channel. None of these tests starts a
 * unit, since nothing needs answering. The knob test assigns Value directly to see how the form's
 * change handler limits each step. IsNumeric is called as a static member without using the
 * driver.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace RMP_8.Tests
{
    /// <summary>
    /// The rules the jobs rest on: ParseReceivedLine, the knob's 1 dB step from its Tag, and
    /// IsNumeric.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Call chooses the overload by argument types, string then int, so unit must stay an int.
        /// </summary>
        static void Receive(FormDriver driver, string text, int unit = 0)
        {
            driver.Call("ParseReceivedLine", text, unit);
        }

        [Fact]
        public void LineSplitAcrossReadsIsAppliedOnceAfterItsSecondHalf()
        {
            using (var driver = new FormDriver())
            {
                KnobControl.KnobControl knob = driver.Get<KnobControl.KnobControl[]>("lGain")[2];
                // Text with no newline is held back, so the knob keeps 0 until the rest of the
                // line arrives.
                Receive(driver, "NOTIFY set IO:Current/InCh/HAGain 2 0 1");
                Assert.Equal(0, knob.Value);
                // A whole line from another unit in between keeps to its own unit.
                Receive(driver, "NOTIFY set IO:Current/InCh/PadOn 3 0 1\n", 1);
                // The held "HAGain 2 0 1" and this "7" join into gain 17 for unit 0, while the
                // whole line for unit 1 set that unit's pad.
                Receive(driver, "7\n");
                Assert.Equal(17, knob.Value);
                Assert.Equal(17, driver.Get<int[,]>("ChannelGain")[0, 2]);
                Assert.Equal(1, driver.Get<int[,]>("ChannelPad")[1, 3]);
            }
        }

        [Fact]
        public void ShortLinesAndChannelsOutOfRangeAreSkipped()
        {
            using (var driver = new FormDriver())
            {
                // Of these five lines only the last is applied: one has too few words, one is
                // empty, and channels 8 and -1 fall outside 0..7.
                Receive(driver, "NOTIFY set IO:Current/InCh/PadOn 2 1\n\nNOTIFY set IO:Current/InCh/PadOn 8 0 1\nNOTIFY set IO:Current/InCh/PadOn -1 0 1\nNOTIFY set IO:Current/InCh/PadOn 3 0 1\n");
                Button[] pads = driver.Get<Button[]>("bPad");
                Assert.Equal(Color.Gray, pads[2].BackColor);
                Assert.Equal(Color.Green, pads[3].BackColor);
            }
        }

        [Fact]
        public void OkSetAnswersChangeNothing()
        {
            using (var driver = new FormDriver())
            {
                // An OK set only confirms the form's own request, so it changes neither the button
                // nor the stored value.
                Receive(driver, "OK set IO:Current/InCh/PolOn 1 0 1\n");
                Assert.Equal(Color.Gray, driver.Get<Button[]>("bPol")[1].BackColor);
                Assert.Equal(0, driver.Get<int[,]>("ChannelPol")[0, 1]);
            }
        }

        [Fact]
        public void NotifyForUnitNotSelectedIsStoredAndShownWhenItsTabIsChosen()
        {
            using (var driver = new FormDriver())
            {
                Button[] hpf = driver.Get<Button[]>("bHPF");
                // The value for unit 1 is stored while unit 0's tab is shown, and appears on
                // screen only once tab 1 is clicked.
                Receive(driver, "NOTIFY set IO:Current/InCh/HPFOn 6 0 1\n", 1);
                Assert.Equal(Color.Gray, hpf[6].BackColor);
                Assert.Equal(1, driver.Get<int[,]>("ChannelHPF")[1, 6]);
                driver.Click("bUnitID", 1);
                Assert.Equal(Color.Green, hpf[6].BackColor);
            }
        }

        [Fact]
        public void TwoWordNameIsJoinedWithUnderscore()
        {
            using (var driver = new FormDriver())
            {
                // The name words after the three address words are joined with underscores.
                Receive(driver, "OK get IO:Current/InCh/ChnName 5 0 Lead Vox\n");
                Assert.Equal("Lead_Vox", driver.Get<TextBox[]>("txtChannel")[5].Text);
                Assert.Equal("Lead_Vox", driver.Get<string[,]>("ChannelNames")[0, 5]);
            }
        }

        [Fact]
        public void KnobStepsOneDecibelFromItsTagUnlessTheTagIsSetFirst()
        {
            using (var driver = new FormDriver())
            {
                KnobControl.KnobControl knob = driver.Get<KnobControl.KnobControl[]>("lGain")[4];
                // Starting from 0, asking for 4 gives 1, so each assignment moves at most one from
                // the previous value; 2 is then accepted from 1.
                knob.Value = 4;
                Assert.Equal(1, knob.Value);
                knob.Value = 2;
                Assert.Equal(2, knob.Value);
                // Setting Tag to 40 first lets 40 pass in one step. A following 10 gives 39, one
                // below it, and both the gain box and the stored gain follow.
                knob.Tag = 40;
                knob.Value = 40;
                Assert.Equal(40, knob.Value);
                knob.Value = 10;
                Assert.Equal(39, knob.Value);
                Assert.Equal("39", driver.Get<TextBox[]>("lGainText")[4].Text);
                Assert.Equal(39, driver.Get<int[,]>("ChannelGain")[0, 4]);
            }
        }

        [Fact]
        public void IsNumericAcceptsNumbersAndNumericTextOnly()
        {
            // Null, a date, word text and empty text are not numeric; a number, numeric text and a
            // digit character are.
            Assert.False(Form1.IsNumeric(null));
            Assert.False(Form1.IsNumeric(DateTime.Now));
            Assert.True(Form1.IsNumeric(7));
            Assert.True(Form1.IsNumeric("12.5"));
            Assert.True(Form1.IsNumeric('7'));
            Assert.False(Form1.IsNumeric("abc"));
            Assert.False(Form1.IsNumeric(""));
        }
    }
}
