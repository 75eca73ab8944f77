/*
 * Checks the main window's initial state through a FormDriver: unit tabs show placeholders, the
 * first eight channel names are numbered, and this machine's IPv4 address and MAC ID are
 * displayed.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace RMP_8.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowShowsUnitTabsChannelStripsAndThisMachine()
        {
            // The using block disposes the driver even when an assertion fails.
            using (var driver = new FormDriver())
            {
                Assert.All(driver.Get<Button[]>("bUnitID"), tab => Assert.Equal("---", tab.Text));
                // Take(8) ignores text boxes past the eighth, while fewer than eight fail the
                // sequence comparison.
                Assert.Equal(Enumerable.Range(1, 8).Select(i => "Channel " + i), driver.Get<TextBox[]>("txtChannel").Take(8).Select(t => t.Text));
                IPAddress myIP = IPAddress.Parse(driver.Get<TextBox>("txtMyIP").Text);
                Assert.Equal(AddressFamily.InterNetwork, myIP.AddressFamily);
                // Parsing alone is not enough, because the address must also belong to a local
                // network interface.
                Assert.Contains(myIP, NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address));
                // The MAC ID must be exactly twelve hex digits with no separators.
                Assert.Matches(new Regex("^[0-9A-Fa-f]{12}$"), driver.Get<TextBox>("txtMacID").Text);
            }
        }
    }
}
