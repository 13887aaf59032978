using System.Net.Mail;
using SendGrid;
using Xunit;

public class SendMailTests
{
    static SendMailTests()
    {
        SendGridServer.Start("http://127.0.0.1:5026/");
        Environment.SetEnvironmentVariable("SENDGRID_HOST", "http://127.0.0.1:5026");
    }

    static MailMessage Message(string path)
    {
        var message = new MailMessage("a@x.io", "to@x.io", "Hi", "Body");
        message.CC.Add("cc@x.io");
        message.Bcc.Add("bcc@x.io");
        var attachment = new Attachment(new MemoryStream(), "file.pdf");
        attachment.ContentDisposition!.FileName = path;
        message.Attachments.Add(attachment);
        return message;
    }

    [Theory]
    [InlineData(false, "text/plain")]
    [InlineData(true, "text/html")]
    public async Task SendsTheMail(bool html, string type)
    {
        File.WriteAllBytes("file.pdf", new byte[] { 1, 2, 3 });
        var message = Message("file.pdf");
        message.IsBodyHtml = html;
        var headers = await SendMail.SendEmail("key", message, new() { ["order"] = "7" });
        // The server's id is a Guid in "N" form, 32 hex digits, so the 32 characters after the
        // header name give the file name.
        var id = headers.Split("X-Message-Id: ")[1][..32];
        var json = File.ReadAllText("outbox/" + id + ".json").Replace('"', '\'');
        Assert.Contains("'to':[{'email':'to@x.io'}],'cc':[{'email':'cc@x.io'}],'bcc':[{'email':'bcc@x.io'}]", json);
        Assert.Contains("'content':[{'type':'" + type + "','value':'Body'}]", json);
        // 'AQID' is the Base64 of the bytes 1, 2, 3 written to file.pdf, so the test expects the
        // attachment read from that path, not from the empty stream.
        Assert.Contains("'content':'AQID'", json);
        Assert.Contains("'custom_args':{'order':'7'}", json);
    }

    [Fact]
    public async Task MissingAttachmentThrowsAndSendsNothing()
    {
        // Comparing file counts before and after shows the failing send posted nothing.
        var filed = Directory.GetFiles("outbox").Length;
        await Assert.ThrowsAsync<FileNotFoundException>(() => SendMail.SendEmail("key", Message("missing.pdf"), new()));
        Assert.Equal(filed, Directory.GetFiles("outbox").Length);
    }
}
