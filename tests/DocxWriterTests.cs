using System.IO;
using System.Xml;
using AlviVik;
using Xunit;

public class DocxWriterTests
{
    [Fact]
    public void PagePropertiesGiveThePageSizeInTwips()
    {
        var text = new StringWriter();
        var docXVar = new DocxVariables { MainPartWriter = new XmlTextWriter(text), dFactor = 1.0, uPageWidth = 816, uPageHeight = 1056, xDpi = 96, yDpi = 96 };

        Assert.Equal(1, Module1.WritePageProperties(docXVar));
        docXVar.MainPartWriter.Flush();

        Assert.Contains("<w:pgSz w:w=\"12240\" w:h=\"15840\" />", text.ToString());
    }
}
