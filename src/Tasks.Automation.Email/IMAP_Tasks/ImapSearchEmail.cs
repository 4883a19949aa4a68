using MailKit;
using MailKit.Net.Imap;
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Tasks.Automation.Common;
using MailKit.Search;

namespace Tasks.Automation.Email
{
    public class ImapSearchEmail : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ImapClient> IMAPClient { get; set; }
        
        [Category("Input Properties")]
        public InArgument<string> FolderPath { get; set; }

        [Category("Input Properties")]
        public InArgument<string> SubjectContains { get; set; }

        [Category("Input Properties")]
        public InArgument<string> ToContains { get; set; }

        [Category("Input Properties")]
        public InArgument<string> CCContains { get; set; }

        [Category("Input Properties")]
        public InArgument<string> BCCContains { get; set; }

        [Category("Input Properties")]
        public InArgument<string> BodyContains { get; set; }

        [Category("Input Properties")]
        public InArgument<DateTime?> DeliveredAfter { get; set; }

        [Category("Input Properties")]
        public InArgument<DateTime?> DeliveredBefore { get; set; }

        [Category("Input Properties")]
        public InArgument<DateTime?> DeliveredOn { get; set; }

        [Category("Input Properties")]
        public InArgument<string> FromContains { get; set; }

        [Category("Input Properties")]
        public InArgument<string> MessageContains { get; set; }

        [Category("Input Properties")]
        public InArgument<bool> NotSeen { get; set; }

        [Category("Input Properties")]
        public InArgument<bool> Seen { get; set; }

        [Category("Output Properties")]
        public OutArgument<List<UniqueId>> OutMessageIDs { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            ImapClient client = IMAPClient.Get(context);

            IMailFolder folder = null;

            if (!string.IsNullOrWhiteSpace(FolderPath.Get(context)))
            {
                folder = IMAPClient.Get(context)?.GetFolder(FolderPath.Get(context));
            }
            else
            {
                folder = client.Inbox;
            }

            if (!folder.IsOpen)
            {
                folder.Open(FolderAccess.ReadOnly);
            }

            SearchQuery query = null;

            if (!string.IsNullOrWhiteSpace(SubjectContains.Get(context)))
            {
                query = SearchQuery.SubjectContains(SubjectContains.Get(context));
            }

            if (!string.IsNullOrWhiteSpace(ToContains.Get(context)))
            {
                TextSearchQuery toContains = SearchQuery.ToContains(ToContains.Get(context));

                if (query != null)
                {
                    query = query.And(toContains);
                }
                else
                {
                    query = toContains;
                }
            }

            if (!string.IsNullOrWhiteSpace(CCContains.Get(context)))
            {
                TextSearchQuery ccContains = SearchQuery.CcContains(CCContains.Get(context));

                if (query != null)
                {
                    query = query.And(ccContains);
                }
                else
                {
                    query = ccContains;
                }
            }
            
            if (!string.IsNullOrWhiteSpace(BCCContains.Get(context)))
            {
                TextSearchQuery bccContains = SearchQuery.BccContains(BCCContains.Get(context));

                if (query != null)
                {
                    query = query.And(bccContains);
                }
                else
                {
                    query = bccContains;
                }
            }

            if (!string.IsNullOrWhiteSpace(BodyContains.Get(context)))
            {
                TextSearchQuery bodyContains = SearchQuery.BodyContains(BodyContains.Get(context));

                if (query != null)
                {
                    query = query.And(bodyContains);
                }
                else
                {
                    query = bodyContains;
                }
            }

            if (DeliveredAfter.Get(context).HasValue)
            {
                DateSearchQuery deliveredAfter = SearchQuery.DeliveredAfter(DeliveredAfter.Get(context).Value);

                if (query != null)
                {
                    query = query.And(deliveredAfter);
                }
                else
                {
                    query = deliveredAfter;
                }
            }
            
            if (DeliveredBefore.Get(context).HasValue)
            {
                DateSearchQuery deliveredBefore = SearchQuery.DeliveredBefore(DeliveredBefore.Get(context).Value);

                if (query != null)
                {
                    query = query.And(deliveredBefore);
                }
                else
                {
                    query = deliveredBefore;
                }
            }

            if (DeliveredOn.Get(context).HasValue)
            {
                DateSearchQuery deliveredOn = SearchQuery.DeliveredOn(DeliveredOn.Get(context).Value);

                if (query != null)
                {
                    query = query.And(deliveredOn);
                }
                else
                {
                    query = deliveredOn;
                }
            }

            if (!string.IsNullOrWhiteSpace(FromContains.Get(context)))
            {
                TextSearchQuery fromContains = SearchQuery.FromContains(FromContains.Get(context));

                if (query != null)
                {
                    query = query.And(fromContains);
                }
                else
                {
                    query = fromContains;
                }
            }

            if (!string.IsNullOrWhiteSpace(MessageContains.Get(context)))
            {
                TextSearchQuery messageContains = SearchQuery.MessageContains(MessageContains.Get(context));

                if (query != null)
                {
                    query = query.And(messageContains);
                }
                else
                {
                    query = messageContains;
                }
            }

            if (NotSeen.Get(context))
            {
                SearchQuery notSeen = SearchQuery.NotSeen;

                if (query != null)
                {
                    query = query.And(notSeen);
                }
                else
                {
                    query = notSeen;
                }
            }

            if (Seen.Get(context))
            {
                SearchQuery seen = SearchQuery.Seen;

                if (query != null)
                {
                    query = query.And(seen);
                }
                else
                {
                    query = seen;
                }
            }

            IList<UniqueId> uids = null;

            if (query != null)
            {

               uids = folder.Search(query);
            }
            else
            {
                throw new Exception("Imap search query shouldn't be empty");
            }

            if (uids != null)
            {
                OutMessageIDs.Set(context, uids.ToList());
            }
            else
            {
                OutMessageIDs.Set(context, new List<UniqueId>());
            }

            folder.Close();
        }

        public override void PostExecute(NativeActivityContext context)
        {
            
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }
    }
}
