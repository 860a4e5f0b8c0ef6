using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
#if UNITY_EDITOR
	[ExecuteInEditMode]
#endif
	public class InfoEditor : MonoBehaviour
	{
		public enum Type
		{
			Board,
			Box,
			BoxHatena,
			BoxHidden,
			BoxHiddenSkull,
			BoxNeedle,
			ClockTap,
			ClockVanilla,
			CloudNeedle,
			DeadFire,
			Door,
			EnemyFlowerMove,
			EnemyFlowerVanilla,
			EnemyGorillaVanilla,
			EnemyMissiles,
			EnemySbzFire,
			EnemySbzVanilla,
			EnemyTakoVanilla,
			EnemyTurtle,
			GimkMessageFrame1,
			Goal,
			GoalColliderOnly,
			Grass1Needle,
			HatenaSwitch,
			HatenaSwitchMove,
			HiddenGrass,
			MachineBeam,
			MessageFrame,
			Mountain01,
			Mushroom,
			Needle,
			NeedleBox,
			NeedleHidden,
			PipeVanilla,
			PipeWarp,
			PlayerDummy,
			SavePoint,
			Spring,
			Star,
			VehicleCloud,
			Water,
			WindowVanilla,
			Yashi,
		}

		[SerializeField] private Type _Type = Type.Box;
	}
}
