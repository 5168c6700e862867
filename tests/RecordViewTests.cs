/*
 * Checks that a new RecordView's first child is a TreeView whose image list holds the keys
 * Failed.ico, NotRun.ico and Pass.ico, in that order.
 */
using System.Windows.Forms;
using Agilent.CalTest.Common.Controls;
using Xunit;

public class RecordViewTests
{
    [Fact]
    public void OpensWithItsThreeImages()
    {
        using (RecordView view = new RecordView())
        {
            ImageList images = ((TreeView)view.Controls[0]).ImageList;
            Assert.Equal(new[] { "Failed.ico", "NotRun.ico", "Pass.ico" }, new System.Collections.Generic.List<string>(System.Linq.Enumerable.Cast<string>(images.Images.Keys)));
        }
    }
}
