/*
 * Checks that MessageBoxForm's caption, text and both gradient colours each have two property
 * names. A value set through one name reads back through the other.
 */
using System.Drawing;
using LoadingScreen;
using Xunit;

public class MessageBoxFormTests
{
    [Fact]
    public void PropertiesReachTheLabelsAndPanelThroughEitherName()
    {
        using (MessageBoxForm form = new MessageBoxForm())
        {
            form.MessageBoxCaption = "Caption";
            form.Snag_Text = "Text";
            form.Gradient_Begin = Color.Red;
            form.MessageBoxGradientEnd = Color.Blue;

            Assert.Equal("Caption", form.Snag_Caption);
            Assert.Equal("Text", form.MessageBoxText);
            Assert.Equal(Color.Red, form.MessageBoxGradientBegin);
            Assert.Equal(Color.Blue, form.Gradient_End);
        }
    }
}
