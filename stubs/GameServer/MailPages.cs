// Stand-in for the game server's mailbox (rewards sent by the server wait there until received), the reward for sharing
// on an SNS (a mail, once per cooldown) and the collect quests (the collection book's rewards, one bit each).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStub
{
	public partial class Account
	{
		public List<Mail> Mails = new List<Mail>();
		public DateTime LastShareReward;
		public SortedSet<int> CollectQuests = new SortedSet<int>();		// the collect quests done (save_slot)
	}

	public class Mail
	{
		public long Key;
		public int Type, Id, Count;		// the attachment: item type (1 currency, 2 item, 3/4/5 mandrake, 6 material …), id, count
		public bool Received;
		public DateTime Sent;
		public string Title, Message;
	}

	public partial class GameServer
	{
		const int MailPageSize = 5, MailPages = 3;
		// the share reward: item type, id, count
		static readonly int[] ShareReward = { 1, 2, 2 };

		// a mail with an attachment, as the server sends rewards
		public void SendMail(Account account, int type, int id, int count, string title, string message)
		{
			lock (accounts) account.Mails.Insert(0, new Mail { Key = NextKey(), Type = type, Id = id, Count = count, Sent = DateTime.Now, Title = title, Message = message });
		}

		static IEnumerable<Mail> Mailbox(Account account)
		{
			return account.Mails.Take(MailPageSize * MailPages);
		}

		string GetMailCount_v2(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("error", "code", 502);
			return Xml("MailInfo", "count", Mailbox(account).Count(), "item_not_recv_count", Mailbox(account).Count(m => !m.Received && m.Type != 0));
		}

		// the newest first, five a page; delta_time in minutes
		string GetMailList_v2(Dictionary<string, string> form)
		{
			Account account = Player(form);
			if (account == null) return Xml("error", "code", 502);
			DateTime now = DateTime.Now;
			return Xml("MailList", "mails", new Raw(string.Concat(Mailbox(account).Skip((Math.Max(1, Int(Field(form, "page"), 1)) - 1) * MailPageSize).Take(MailPageSize).Select(m =>
				"<MailItem>" + Fields("idx", m.Key, "item_type", m.Type, "item_id", m.Id, "item_count", m.Count, "is_item_recv", m.Received,
				"delta_time", (int)(now - m.Sent).TotalMinutes, "mail_title", m.Title, "message", m.Message) + "</MailItem>"))));
		}

		// a mail's attachment received, as the mail holds it: 513 gone or received, 553 another attachment
		string RecvMail(Dictionary<string, string> form)
		{
			Account account = Player(form);
			Mail mail = account?.Mails.FirstOrDefault(m => m.Key.ToString() == Field(form, "mail_key"));
			int result = account == null ? 502 : mail == null || mail.Received ? 513
				: Int(Field(form, "reward_item_type")) != mail.Type || Int(Field(form, "reward_item_id")) != mail.Id || Int(Field(form, "reward_item_count")) != mail.Count ? 553 : 0;
			if (result != 0) return Xml("RecvMailResult", "result", result);
			mail.Received = true;
			Grant(account, mail.Type, mail.Id, mail.Count);
			if (mail.Type == 7) account.Add(account.Explore, mail.Id, 1, NextKey());
			if (mail.Type == 8) account.BadgeId = mail.Id;
			if (mail.Type == 9) account.Bought.Add(mail.Id);
			return Xml("RecvMailResult", "result", 0, "mail_key", mail.Key, "reward_item_type", mail.Type, "reward_item_id", mail.Id, "reward_item_count", mail.Count);
		}

		// a share on an SNS (reward_record_type 2/3/4): its reward by mail, once per the settings' cooldown (561 before)
		string RequestRewardOnRewardSystem(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int result = account == null ? 502 : DateTime.Now < account.LastShareReward.AddMinutes(Int(Setting("minimum_twitter_post_mins"))) ? 561 : 0;
			if (result == 0) {
				account.LastShareReward = DateTime.Now;
				SendMail(account, ShareReward[0], ShareReward[1], ShareReward[2], "Thanks for sharing!", "Here is your reward for sharing a mandrake.");
			}
			return Xml("Result", "result", result, "message", "");
		}

		// a collect quest's reward, once its conditions hold in the books (condition type 3/4/5 = normal/rare/mix)
		string CompleteCollectQuest(Dictionary<string, string> form)
		{
			Account account = Player(form);
			int id = Int(Field(form, "collect_quest_id")), type = Int(Field(form, "reward_item_type")), item = Int(Field(form, "reward_item_id")), count = Int(Field(form, "reward_item_count"));
			Dictionary<string, string> quest = Table("db_collection_reward").FirstOrDefault(q => q["save_slot"] == id.ToString());
			int result = account == null ? 502 : quest == null ? 631 : account.CollectQuests.Contains(id) ? 633
				: quest["reward_type"] != type.ToString() || quest["reward_id"] != item.ToString() || quest["reward_value"] != count.ToString() ? 634 : 0;
			for (int n = 1; n <= 3 && result == 0; n++) {
				int kind = Int(Field(form, string.Format("condition_{0}_type", n)));
				SortedDictionary<int, Slot> book = kind == 3 ? account.BookNormal : kind == 4 ? account.BookRare : kind == 5 ? account.BookMix : null;
				Slot had = null;
				if (book != null && (!book.TryGetValue(Int(Field(form, string.Format("condition_{0}_id", n))), out had) || had.Count < Int(Field(form, string.Format("condition_{0}_count", n))))) result = 632;
			}
			if (result != 0) return Xml("RequestCompleteCollectQuestResponse", "result", result, "collectQuestID", id);
			account.CollectQuests.Add(id);
			Grant(account, type, item, count);
			return Xml("RequestCompleteCollectQuestResponse", "result", 0, "collectQuestID", id, "rewardItemType", type, "rewardItemID", item, "rewardItemCount", count);
		}
	}
}
