namespace galroBex.eDX
{
	/// <summary>
	/// Category of a piece of text, as the parse tree marks it and the painter colours it.
	/// </summary>
	public enum TextCategory
	{
		NONE,
		KEYWORD,
		COMMENT,
		BLOCKCOMMENT,
		ENDBLOCKCOMMENT,
		STRING,
		NUMBER,
	}
}
