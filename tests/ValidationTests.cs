/*
 * Checks the e-mail and name validators against a TextBox and an ErrorProvider: each returns
 * whether the text is acceptable and sets the error text, clearing it on success and setting a
 * message on failure.
 */
using System.Windows.Forms;
using Xunit;
using ZENVAREL.Services;

namespace Tests
{
    public class ValidationTests
    {
        [Fact]
        public void ValidInputPassesAndClearsTheError()
        {
            using (var ep = new ErrorProvider())
            using (var txt = new TextBox { Text = "ann@example.com" })
            {
                // A leftover error is set first, so the empty result shows that valid input clears
                // it.
                ep.SetError(txt, "old");
                Assert.True(ValidationHelpers.IsValidEmail(txt, ep));
                Assert.Equal("", ep.GetError(txt));

                txt.Text = "Ann Smith";
                ep.SetError(txt, "old");
                Assert.True(ValidationHelpers.IsValidName(txt, ep));
                Assert.Equal("", ep.GetError(txt));
            }
        }

        [Fact]
        public void BadInputFailsWithItsMessage()
        {
            using (var ep = new ErrorProvider())
            using (var txt = new TextBox())
            {
                // Empty text fails both validators with "Required".
                Assert.False(ValidationHelpers.IsValidEmail(txt, ep));
                Assert.Equal("Required", ep.GetError(txt));
                Assert.False(ValidationHelpers.IsValidName(txt, ep));
                Assert.Equal("Required", ep.GetError(txt));

                txt.Text = "not an address";
                Assert.False(ValidationHelpers.IsValidEmail(txt, ep));
                Assert.NotEqual("", ep.GetError(txt));

                txt.Text = "Ann & Bob";
                Assert.False(ValidationHelpers.IsValidName(txt, ep));
                // "&" is rejected, and the message lists every disallowed character.
                Assert.Equal("The following characters are not allowed: [, ], <, >, ?, &, %, @, *", ep.GetError(txt));
            }
        }
    }
}
