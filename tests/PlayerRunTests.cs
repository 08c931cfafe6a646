using UnityEngine;
using Xunit;

namespace Tests
{
	public class PlayerRunTests
	{
		static Scene Started()
		{
			PlayerPrefs.DeleteAll();
			Scene scene = Scene.Build();
			scene.Game.StartGame();
			return scene;
		}

		[Fact]
		public void Runs_FliesToTheCeiling_FallsBackToTheGround()
		{
			Scene scene = Started();
			Transform p = scene.Player.transform;
			scene.Run(1.0f);
			Assert.Equal(4.5f, p.position.x, 1);
			Assert.Equal(p.position.x, scene.Game.Distance, 3);

			scene.Mouse(true);
			scene.Run(1.5f);
			// MaxY: the camera's 5, less the head-top offset 1.4 and 0.2.
			Assert.Equal(3.4f, p.position.y, 3);
			Transform shadow = scene.Player.PlayerShadowT;
			Assert.Equal(p.position.x - 2.2f, shadow.position.x, 3);
			Assert.Equal(0.0f, shadow.localScale.x, 3);

			scene.Mouse(false);
			scene.Run(2.0f);
			Assert.Equal(Scene.GroundY, p.position.y, 3);
			Assert.True(scene.Player.AnimationObjList[(int)Player.AnimId.Run].activeSelf);
			Assert.Contains(AkSoundEngine.Posted, e => e.Name == "Loop_Raju_Fly");
		}
	}
}
