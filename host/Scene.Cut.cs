// The scene's cut and result part: the cutter, the result screen with its pot, pop-up bodies and
// boosters, the coin and gem HUD, and the length booster table.
using UnityEngine;

namespace Host
{
	public static partial class Scene
	{
		static partial void Cut()
		{
			Add<CutController>("ResultScreen/Cutter");
			Add<LengthBoosterDataCenter>("ResultScreen/LengthBoosterDataCenter");
			View("GUI/TotalBodyScore", "HUD");

			var result = Add<ResultScreenController>("ResultScreen");
			View("GUI/Result/BG", "ResultScreen");
			Off("ResultScreen/BG");
			Add<Camera>("ResultScreen/Camera");
			Add<TweenPosition>("ResultScreen/Camera").enabled = false;
			Off("ResultScreen/Camera");
			result.moneyLabel = Add<UILabel>("ResultScreen/BG/MoneyLabel");
			result.recordLabel = Add<UILabel>("ResultScreen/BG/RecordLabel");
			Link(() => result.mainCameraObject = Find("Cameras/Camera"));

			var pot = Add<Pot>("ResultScreen/BG/Pot");
			Add<TweenPosition>("ResultScreen/BG/Pot").onFinished.Add(new EventDelegate(pot, "OnLiftOver"));
			Add<UIButton>("ResultScreen/BG/Pot/SocialPanel/FacebookButton").onClick.Add(new EventDelegate(result, "ShareFacebook"));
			Add<UIButton>("ResultScreen/BG/Pot/SocialPanel/TwitterButton").onClick.Add(new EventDelegate(result, "ShareTwitter"));
			for (int i = 1; i <= 3; i++)
			{
				var booster = "ResultScreen/BG/Pot/SocialPanel/Boosters/Booster" + i;
				Add<UIButton>(booster).onClick.Add(new EventDelegate(Add<LengthBoosterButton>(booster), "OnButtonClicked"));
			}
		}
	}
}
