namespace Assets.Scripts.Sys.Sns
{
    /// <summary>
    /// 分享链接时附带的内容. No share of a link is made in the source, so it holds nothing.
    /// </summary>
    public class ShareLinkContent
    {
    }
}
