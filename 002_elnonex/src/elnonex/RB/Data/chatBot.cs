/*
 * Nested plain classes for bot reply data. botchats lists Setting groups by occasion, each holding
 * setChat entries with a team, unitChat lines and a unitReply with its own lines, and each level
 * carries its own changes value.
 */
using System.Collections.Generic;
using ELNONEX.RB.Data;
using UnityEngine;

namespace ELNONEX.RB.Data
{
	public class chatBot {
		/// <summary>
		/// The Setting here resolves to the nested chatBot.Setting, because the nested type takes
		/// precedence over any namespace type with the same name.
		/// </summary>
		public List<Setting> botchats;
		/// <summary>
		/// 回嘴的內容
		/// </summary>
		public class unitChat {
			public int changes;	//改變回嘴的機率（１００為單位）
			public string message;
		}

		/// <summary>
		/// 回嘴的分隊及其回覆句
		/// </summary>
		public class unitReply {
			public int changes;	//改變回嘴的機率（１００為單位）
			public string team;
			public List<unitChat> chats;
		}

		/// <summary>
		/// 回嘴的分層：屬性分隊回覆句
		/// </summary>
		public class setChat{
			public int changes;	//改變回嘴的機率（１００為單位）
			public string team;
			public List<unitChat> chats;
            /// <summary>
            /// Carries the same fields as setChat apart from this reply, so reply lines can have
            /// their own team and changes value.
            /// </summary>
            public unitReply reply;
		}

		/// <summary>
		/// 回嘴的分群：場景形式區分
		/// </summary>
		public class Setting {
			public int occasion;
			public string directions;
			public List<setChat> chatlist;
		}
	}
}
