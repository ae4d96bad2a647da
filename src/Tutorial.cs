/// <summary>
/// The tutorial's state: m_paused is set while the help box holds the tutorial.
/// </summary>
public static class Tutorial
{
	public static bool m_paused = false;
}
