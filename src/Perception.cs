/// <summary>
/// What the player perceives of the sub's state; SubMovement keeps it.
/// </summary>
public static class Perception
{
	public static bool m_submerged;
}
