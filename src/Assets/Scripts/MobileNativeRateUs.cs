using System;

/// <summary>
/// How the player closed the app review dialog.
/// </summary>
public enum MNDialogResult
{
    RATED,
    REMIND,
    DECLINED,
    NO,
}

/// <summary>
/// The store's native "rate this app" dialog. This build has no native dialog: Start completes at once with REMIND (ask
/// again later), which no caller takes for a rating or a refusal.
/// </summary>
public class MobileNativeRateUs
{
    public MobileNativeRateUs(string title, string message)
    {
        this.Title = title;
        this.Message = message;
    }

    public event Action<MNDialogResult> OnComplete;

    public string Title { get; private set; }

    public string Message { get; private set; }

    public string AppleId { get; private set; }

    public string AndroidAppUrl { get; private set; }

    public string FeedbackUrl { get; private set; }

    public void SetAppleId(string appleId)
    {
        this.AppleId = appleId;
    }

    public void SetAndroidAppUrl(string url)
    {
        this.AndroidAppUrl = url;
    }

    public void SetFeedbackUrl(string url)
    {
        this.FeedbackUrl = url;
    }

    public void Start()
    {
        Action<MNDialogResult> handler = this.OnComplete;
        if (handler != null)
        {
            handler(MNDialogResult.REMIND);
        }
    }
}
