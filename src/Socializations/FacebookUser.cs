/*
 * Plain holder for a Facebook user's display name and id.
 */
namespace Socializations
{
	public class FacebookUser
	{
		public string name { get; set; }
		public string id { get; set; }
	}
}
