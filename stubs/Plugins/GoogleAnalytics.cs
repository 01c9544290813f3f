// Stand-in for the Google Analytics plugin: a page view is printed as "[analytics] page".
#pragma warning disable CS8981 // the lower-case name is the one the game calls
namespace Google {
	public class analytics {
		public static void logPageView(string page) { UnityEngine.Host.Print("[analytics] " + page); }
	}
}
