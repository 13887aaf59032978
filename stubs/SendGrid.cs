// Stand-in for the SendGrid 8 client members that SendMail.cs calls; each hands on to SendGrid 9.
using System.Dynamic;
using System.Threading.Tasks;

namespace SendGrid.Helpers.Mail
{
    public class Email : EmailAddress
    {
        public Email(string email) : base(email)
        {
        }
    }

    public class Mail : SendGridMessage
    {
        public void AddPersonalization(Personalization personalization) => (Personalizations ??= new()).Add(personalization);

        public void AddContent(Content content) => AddContents(new() { content });

        public void AddCustomArgs(string key, string value) => AddGlobalCustomArg(key, value);

        public string Get() => Serialize();
    }

    public static class PersonalizationExtensions
    {
        public static void AddTo(this Personalization personalization, Email email) => (personalization.Tos ??= new()).Add(email);

        public static void AddCc(this Personalization personalization, Email email) => (personalization.Ccs ??= new()).Add(email);

        public static void AddBcc(this Personalization personalization, Email email) => (personalization.Bccs ??= new()).Add(email);
    }
}

namespace SendGrid
{
    public delegate Task<Response> Post(string requestBody);

    public class SendGridAPIClient
    {
        public dynamic client = new ExpandoObject();

        public SendGridAPIClient(string apiKey, string baseUri, string version)
        {
            // SENDGRID_HOST, when set, replaces baseUri here, which the SendGrid 8 client does not
            // do.
            var sendGrid = new SendGridClient(apiKey, System.Environment.GetEnvironmentVariable("SENDGRID_HOST") ?? baseUri, null, version);
            client.mail = new ExpandoObject();
            client.mail.send = new ExpandoObject();
            client.mail.send.post = new Post(requestBody => sendGrid.RequestAsync(BaseClient.Method.POST, requestBody, urlPath: "mail/send"));
        }
    }
}
