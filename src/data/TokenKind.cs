namespace drarono.data
{
	/// <summary> Simple enumeration used to specify token types. </summary>
	public enum TokenKind
	{
        /// <summary>
        /// Listed first, so a TokenKind left at its default value reads as Unknown.
        /// </summary>
        Unknown, 
		Word, 
		Number, 
		QuotedString, 
		WhiteSpace, 
		Symbol, 
		EOL, 
		EOF
	}
}
