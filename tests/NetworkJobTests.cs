/*
 * Drives the main form through FormDriver against Units, which provides one unit per name passed,
 * and checks what Discover, Connect, Recall and unit-side changes leave on the form's controls and
 * stored arrays. Each test opens Units and a FormDriver in using blocks so both are disposed. Some
 * tests dispose Units early so the form meets a unit that no longer answers. Discover must come
 * before Connect, and Connect before Recall.
 */
using System.Drawing;
using System.Windows.Forms;
using StandInUnit;
using Xunit;

namespace RMP_8.Tests
{
    /// <summary>
    /// Discover, Connect, Recall, unit-side changes and the link watch against the stand-in unit.
    /// </summary>
    public class NetworkJobTests
    {
        [Fact]
        public void DiscoverFillsTabsWithUnitNamesAndAddresses()
        {
            using (new Units("Alpha", "Beta"))
            using (var driver = new FormDriver())
            {
                // The knob is preset to 20 so that the later assert shows Discover resetting its
                // value to 0.
                KnobControl.KnobControl knob = driver.Get<KnobControl.KnobControl[]>("lGain")[0];
                knob.Tag = 20;
                knob.Value = 20;
                driver.Click("btnDiscover");
                Assert.Equal(0, knob.Value);
                Button[] tabs = driver.Get<Button[]>("bUnitID");
                // The two names fill the first two tabs in the order given, and a tab with no unit
                // keeps "---".
                Assert.Equal(new[] { "Alpha", "Beta", "---" }, new[] { tabs[0].Text, tabs[1].Text, tabs[2].Text });
                // Each tab's Tag holds the address of its unit, in the order the names were
                // passed.
                Assert.Equal(new object[] { "127.0.0.2", "127.0.0.3" }, new[] { tabs[0].Tag, tabs[1].Tag });
            }
        }

        [Fact]
        public void DiscoverWithNoUnitAnsweringLogsTimeOut()
        {
            // With no names, no unit answers, so Discover logs a timeout and the first tab keeps
            // "---".
            using (new Units())
            using (var driver = new FormDriver())
            {
                driver.Click("btnDiscover");
                Assert.Contains("Response TimeOut", driver.Log);
                Assert.Equal("---", driver.Get<Button[]>("bUnitID")[0].Text);
            }
        }

        [Fact]
        public void ConnectTurnsTabGreen()
        {
            using (new Units("Alpha"))
            using (var driver = new FormDriver())
            {
                driver.DiscoverAndConnect();
                Assert.Equal(Color.FromArgb(141, 194, 37), driver.Get<Button[]>("bUnitID")[0].BackColor);
            }
        }

        [Fact]
        public void ConnectToUnitThatIsGoneLogsTimeout()
        {
            using (var driver = new FormDriver())
            {
                // Units is disposed right after Discover, so Connect targets a unit that has gone
                // and the tab gets a different BackColor from a successful Connect.
                using (new Units("Alpha"))
                    driver.Click("btnDiscover");
                driver.Click("btnConnect");
                Assert.True(driver.Logged("Connect Timeout"));
                Assert.Equal(Color.FromArgb(249, 168, 25), driver.Get<Button[]>("bUnitID")[0].BackColor);
            }
        }

        [Fact]
        public void RecallBringsHeldValuesOntoControlsAndStoredState()
        {
            using (new Units("Alpha"))
            using (var driver = new FormDriver())
            {
                // Values are set on the unit before connecting so that Recall has something to
                // fetch. The channel index is the number after the path, as the asserts on
                // channels 1, 2 and 3 show.
                FormDriver.Ask("127.0.0.2", "set IO:Current/InCh/HAGain 1 0 25");
                FormDriver.Ask("127.0.0.2", "set IO:Current/InCh/PadOn 2 0 1");
                FormDriver.Ask("127.0.0.2", "set IO:Current/InCh/ChnName 3 0 Kick");
                driver.DiscoverAndConnect();
                driver.Click("bRecall");
                TextBox[] names = driver.Get<TextBox[]>("txtChannel");
                // Pump waits until the recalled name appears, and the remaining asserts then run
                // without further waiting.
                Assert.True(driver.Pump(() => names[3].Text == "Kick"));
                Assert.Equal(25, driver.Get<KnobControl.KnobControl[]>("lGain")[1].Value);
                Assert.Equal("25", driver.Get<TextBox[]>("lGainText")[1].Text);
                Assert.Equal(Color.Green, driver.Get<Button[]>("bPad")[2].BackColor);
                // Stored arrays are indexed by unit and then channel, so [0, 1] is unit 0, channel
                // 1.
                Assert.Equal(25, driver.Get<int[,]>("ChannelGain")[0, 1]);
                Assert.Equal(1, driver.Get<int[,]>("ChannelPad")[0, 2]);
            }
        }

        [Fact]
        public void RecallBeforeConnectLogsMustConnect()
        {
            using (new Units("Alpha"))
            using (var driver = new FormDriver())
            {
                driver.Click("btnDiscover");
                driver.Click("bRecall");
                Assert.Contains("Must Connect before Recall", driver.Log);
            }
        }

        [Fact]
        public void SetFromSecondClientShowsThroughNotify()
        {
            using (new Units("Alpha"))
            using (var driver = new FormDriver())
            {
                driver.DiscoverAndConnect();
                // This set comes from a second client after Connect, so the form sees it only
                // through a notification, which is why the test pumps.
                FormDriver.Ask("127.0.0.2", "set IO:Current/InCh/HPFOn 4 0 1");
                Assert.True(driver.Pump(() => driver.Get<Button[]>("bHPF")[4].BackColor == Color.Green));
                Assert.Equal(1, driver.Get<int[,]>("ChannelHPF")[0, 4]);
            }
        }

        [Fact]
        public void UnitThatGoesAwayIsReportedLost()
        {
            using (var driver = new FormDriver())
            {
                // Units is disposed right after connecting, and Logged is given 5000 so the link
                // watch has time to report the loss.
                using (new Units("Alpha"))
                    driver.DiscoverAndConnect();
                Assert.True(driver.Logged("Connection with Server Lost at", 5000));
            }
        }
    }
}
