/*
 * Converts a System.Net.Mail MailMessage into a SendGrid v3 Mail object and posts it through the
 * SendGrid API client. Recipients go into one personalization, the body becomes one HTML or
 * plain-text content block, and each attachment is read from disk and base64-encoded.
 * Caller-supplied custom arguments are added before sending, and the response headers come back as
 * a string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SendGrid;
using SendGrid.Helpers.Mail;
using System.IO;
using System.Net.Mail;

namespace SendGrid
{
    public class SendMail
    {

        public static async Task<String> SendEmail(string apiKey, MailMessage loMessage, Dictionary<string, string> dcCustomeArgs)
        {
            var client = new SendGridAPIClient(apiKey, "https://sendgrid.com", "v3");

            Mail mail = new Mail();
            mail.From = new Email(loMessage.From.Address);
            mail.Subject = loMessage.Subject;
            // One personalization holds every To, CC and Bcc address, and only the addresses are
            // copied, not display names.
            Personalization personalization = new Personalization();

            foreach (System.Net.Mail.MailAddress mTo in loMessage.To)
            {
                personalization.AddTo(new Email(mTo.Address));
            }
            foreach (System.Net.Mail.MailAddress mCc in loMessage.CC)
            {
                personalization.AddCc(new Email(mCc.Address));
            }
            foreach (System.Net.Mail.MailAddress mBcc in loMessage.Bcc)
            {
                personalization.AddBcc(new Email(mBcc.Address));
            }
            mail.AddPersonalization(personalization);
            
            // IsBodyHtml picks the MIME type, and exactly one content block is added.
            if (loMessage.IsBodyHtml == true)
            {
                mail.AddContent(new Content("text/html", loMessage.Body));
            }
            else
            {
                mail.AddContent(new Content("text/plain", loMessage.Body));
            }

            SendGrid.Helpers.Mail.Attachment dAttachment = new SendGrid.Helpers.Mail.Attachment();

            foreach (System.Net.Mail.Attachment dFile in loMessage.Attachments)
            {
                // The bytes come from the path in ContentDisposition.FileName, so a missing file
                // throws here and the send is never reached.
                var content = Convert.ToBase64String(System.IO.File.ReadAllBytes(dFile.ContentDisposition.FileName));
                dAttachment = new SendGrid.Helpers.Mail.Attachment();
                dAttachment.Content = content;
                dAttachment.Type = "application/pdf";
                dAttachment.Filename = dFile.Name.ToString();
                dAttachment.Disposition = "attachment";
                dAttachment.ContentId = "Balance Sheet";
                mail.AddAttachment(dAttachment);
            }

            // A null dictionary throws in this loop.
            foreach (KeyValuePair<string, string> parameter in dcCustomeArgs)
            {
                mail.AddCustomArgs(parameter.Key, parameter.Value);                
            }

            dynamic response = await client.client.mail.send.post(requestBody: mail.Get());
            
            // Only the header collection is returned as text.
            return response.Headers.ToString();
        }

    }
}
