/*
 * Sends the user's message, with an optional JPEG attachment, and a newsletter subscription mail
 * while ApplicationInfo.NewsletterSent is false. Execute builds an Email from the action's
 * properties, then one to ApplicationInfo.NewsletterMail, and finally sets _mailSent.
 * ApplicationInfo holds shared state: the app name, the newsletter address and the flag that keeps
 * the subscription mail from repeating.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OneFix.ViewModels
{
    public class SendMailAction : ActionBase
    {
        public string SenderEmail { get; set; }
        public string SenderName { get; set; }
        public string Recipients { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public string FileName { get; set; }
        public Boolean Subscribe { get; set; } = true;

        private bool _mailSent;
        private OneFixShellViewModel _vm;

        public SendMailAction(OneFixShellViewModel vm)
        {
            _vm = vm;
        }

        private byte[] GetKeyBytes(string a, string b)
        {
            return Encoding.ASCII.GetBytes(a);
        }

        private string Encrypt(string a, string b)
        {
            return null;
        }

        private DES CreateDes(string a)
        {
            return null;
        }

        private byte[] GetInitializationVector()
        {
            return null;
        }

        /// <summary>
        /// Steps run in order, and any exception from Email.Send ends Execute early, so _mailSent
        /// becomes true only after both send steps return.
        /// </summary>
        public override void Execute()
        {
            PrepareMail();
            SendMessage();
            SendNewsletterSubscription();
            MarkAsSent();
        }

        private void PrepareMail()
        {
        }

        private void SendMessage()
        {
            // Only a file whose extension is exactly .jpg or .JPG is read and base64-encoded into
            // ImageData; for example, photo.JPG sends its bytes, while photo.png or photo.Jpg
            // sends only the name with null data.
            new Email
            {
                AppName = ApplicationInfo.AppName,
                SenderEmail = SenderEmail,
                SenderName = SenderName,
                Recipients = Recipients,
                Subject = Subject,
                Message = Message,
                ImageName = Path.GetFileName(FileName),
                ImageData = ((!(Path.GetExtension(FileName) == ".jpg") && !(Path.GetExtension(FileName) == ".JPG")) ? null : Convert.ToBase64String(File.ReadAllBytes(FileName))),
                Subscribe = Subscribe
            }.Send();
        }

        private void SendNewsletterSubscription()
        {
            // The subscription mail goes out only when a newsletter address is set, Subscribe is
            // true (its default), and no subscription was recorded yet.
            if (!string.IsNullOrEmpty(ApplicationInfo.NewsletterMail) && Subscribe && !ApplicationInfo.NewsletterSent)
            {
                new Email
                {
                    AppName = ApplicationInfo.AppName,
                    Recipients = ApplicationInfo.NewsletterMail,
                    SenderEmail = SenderEmail,
                    SenderName = SenderName,
                    Subject = "OneFix_Newslleter"
                }.Send();
                // Set after Send returns, so a throwing send leaves the flag false and a later
                // Execute tries again.
                ApplicationInfo.NewsletterSent = true;
            }
        }

        private void MarkAsSent()
        {
            _mailSent = true;
        }

        /// <summary>
        /// Carries one message's fields; SendMailAction fills it with an object initializer and
        /// calls Send once per message.
        /// </summary>
        public class Email
        {
            public string SenderEmail { get; set; }
            public string SenderName { get; set; }
            public string Recipients { get; set; }
            public string Subject { get; set; }
            public string Message { get; set; }
            public string ImageName { get; set; }
            public string ImageData { get; set; }
            public string Language { get; set; }
            public string AppName { get; set; }
            public bool Subscribe { get; set; } = true;

            /// <summary>
            /// Sends the mail through the mail service (solnevoUtilscfcPortType.sendMail). The
            /// service's address is not part of this program, so the call cannot be made.
            /// </summary>
            public void Send()
            {
                throw new InvalidOperationException("No address is configured for the mail service.");
            }
        }
    }
}
