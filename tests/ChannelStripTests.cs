using System.Drawing;
using System.Windows.Forms;
using StandInUnit;
using Xunit;

namespace RMP_8.Tests
{
    /// <summary>
    /// The channel-strip jobs: switches, gain, channel name, identify and panel lock.
    /// </summary>
    public class ChannelStripTests
    {
        [Fact]
        public void IdentifiedFirstChannelIsShownAgainAfterSwitchingTabs()
        {
            using (var driver = new FormDriver())
            {
                TextBox[] names = driver.Get<TextBox[]>("txtChannel");
                driver.Click(names[0]);
                driver.Click("bUnitID", 1);
                Assert.NotEqual(Color.Green, names[0].BackColor);
                driver.Click("bUnitID", 0);
                Assert.Equal(Color.Green, names[0].BackColor);
            }
        }

        [Fact]
        public void TypedDecimalGainIsRoundedToWholeDecibels()
        {
            using (new Units("Alpha"))
            using (var driver = new FormDriver())
            {
                driver.DiscoverAndConnect();
                TextBox box = driver.Get<TextBox[]>("lGainText")[2];
                driver.Type(box, "12.5");
                Assert.Equal("13", box.Text);
                Assert.Equal(13, driver.Get<KnobControl.KnobControl[]>("lGain")[2].Value);
                Assert.True(driver.Logged("Sending : set IO:Current/InCh/HAGain 2 0 13"));
            }
        }
    }
}
