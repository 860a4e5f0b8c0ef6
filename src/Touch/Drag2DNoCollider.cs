namespace LansaNo.Touch {
	/// <summary>
	/// Drag2D for a finger that goes down anywhere on the screen.
	/// </summary>
	public class Drag2DNoCollider:Drag2D
	{
		protected override bool IsHit() { return true; }
	}
}
