// Stands in for LinqToTwitter's TwitterContext, which is not served here. OneFix only holds one
// (UploadToTwitterAction.TwitterCtx); no member of it is called.
namespace LinqToTwitter
{
    public class TwitterContext
    {
    }
}
