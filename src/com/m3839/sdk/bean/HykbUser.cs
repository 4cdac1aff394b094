/*
 * Copies the four user fields from the Java object once, in the constructor; the getters return
 * those copies and never query Java again.
 */
using UnityEngine;
namespace com.m3839.sdk.bean
{
	public class HykbUser
	{
		private string userId;
		private string nick;
		private string type;
		private string accessToken;

		public HykbUser(AndroidJavaObject user)
		{
			this.userId = user.Call<string>("getUserId");
			this.nick = user.Call<string>("getNick");
			this.type = user.Call<string>("getType");
			this.accessToken = user.Call<string>("getAccessToken");
		}

		public string getUserId()
		{
			return this.userId;
		}

		public string getNick()
		{
			return this.nick;
		}

		public string getType()
		{
			return this.type;
		}

		public string getAccessToken()
		{
			return this.accessToken;
		}
	}
}
