// Stand-in for the Facebook SDK's FBResult: the text of an answer, or its error.
public class FBResult
{
	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }

	public string Error { get; private set; }
}
