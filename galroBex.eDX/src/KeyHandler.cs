namespace galroBex.eDX
{
	/// <summary>
	/// Handler that the control runs for a key bound in its KeyMap.
	/// </summary>
	public delegate void KeyHandler();
}
