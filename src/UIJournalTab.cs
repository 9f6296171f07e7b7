using UnityEngine;

/// <summary>
/// A tab of a journal: what it shows on the left and right papers.
/// </summary>
public abstract class UIJournalTab
{
	protected UIJournalTab(PaperController left, PaperController right)
	{
		Left = left;
		Right = right;
	}

	public PaperController Left { get; private set; }

	public PaperController Right { get; private set; }

	public virtual void AcceptAdditionalArguments(string args)
	{
	}

	public virtual void Hide()
	{
		Right.Clear();
		Left.Clear();
	}

	public TPaper CreateRightPaper<TPaper>() where TPaper : UIPaperPage
	{
		return Right.Show<TPaper>();
	}

	public void DestroyRightPaper()
	{
		Right.Clear();
	}
}

/// <summary>
/// A tab whose left paper is <typeparamref name="TPaper"/>, shown for a context argument.
/// </summary>
public abstract class UIJournalTab<TPaper, TArg> : UIJournalTab where TPaper : UIPaperPage
{
	protected UIJournalTab(PaperController left, PaperController right) : base(left, right)
	{
	}

	public TPaper LeftPaperControl { get; private set; }

	public TArg ContextArg1 { get; private set; }

	public void Initialize(TArg arg)
	{
		ContextArg1 = arg;
		LeftPaperControl = Left.Show<TPaper>();
		OnInitialized(arg);
	}

	protected abstract void OnInitialized(TArg arg1);
}
