#:project ../src/SendMail.csproj
using System.Net.Mail;

// HttpListener prefixes must end in '/', hence the appended slash.
SendGrid.SendGridServer.Start(Environment.GetEnvironmentVariable("SENDGRID_HOST") + "/");
var message = new MailMessage(args[1], args[2], args[3], args[4]);
foreach (var path in args[5..])
{
    var attachment = new Attachment(path);
    attachment.ContentDisposition!.FileName = path;
    message.Attachments.Add(attachment);
}
Console.WriteLine(await SendGrid.SendMail.SendEmail(args[0], message, new Dictionary<string, string>()));
