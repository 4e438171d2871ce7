using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZENVAREL.Persistence;
using ZENVAREL.Services;
using ZENVAREL.Shell;

namespace Tests
{
    public class ShellTests
    {
        [Fact]
        public void FormsGetTheDefaultIconAndTheApplicationFormIsFound()
        {
            using (var frm = new Form())
            {
                frm.ApplyDefaultIcon();
                Assert.Equal(32, frm.Icon.Width);

                var Custom = new Icon(SystemIcons.Warning, 16, 16);
                try
                {
                    frm.SetDefaultIcon(Custom);
                    Assert.Equal(Custom.Width, frm.Icon.Width);
                    Assert.NotSame(Custom, frm.Icon);
                }
                finally
                {
                    FormExtensions.SetDefaultIcon((Icon)null);
                }

                frm.Show();
                Assert.NotNull(FormExtensions.FindApplicationForm());
                frm.Close();
            }
        }

        [Fact]
        public void WebDestinationsAreFoundByName()
        {
            AppServices.Register<IWebDestinations>(new WebDestinations { HomePage = new Uri("http://localhost/home") });
            var Dests = AppServices.GetRequiredService<IWebDestinations>();
            Dests.Add("HomePage", new Uri("http://localhost/custom"));
            Dests.Add("Shop", new Uri("http://localhost/shop"));

            Assert.Equal("http://localhost/custom", Dests.Get("HomePage").AbsoluteUri);
            Assert.Equal("http://localhost/shop", Dests.Find("Shop").AbsoluteUri);
            Assert.Null(Dests.Find("Nowhere"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Dests.Get("Nowhere"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Dests.Get("ForumPage"));
            Assert.Contains("Shop", Dests.Destinations);
            Assert.Contains("VersionHistoryPage", Dests.Destinations);
            Assert.Equal(2, Dests.Destinations.Count(x => x == "HomePage"));
        }
    }
}
