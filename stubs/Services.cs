// Stand-ins for the ad and sign-in services, which can't be had here: AndroidAdMobController loads
// no ads, UnityAdsExample never reports points by itself (the host calls PointsCallback), and
// playgames.GameManager can't sign in, so the player stays signed out.
using System;

public class AndroidAdMobController {
	public void LoadAds() { }
}

public class UnityAdsExample {
	public Action<int> PointsCallback;
}

namespace playgames {
	public class GameManager {
		public void Authenticate() { }
	}
}
