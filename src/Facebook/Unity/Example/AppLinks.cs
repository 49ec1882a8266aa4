/*
 * Draws buttons to read the app link and, on mobile, fetch deferred app link data, both sending
 * results to HandleResult.
 */
namespace Facebook.Unity.Example
{
    internal class AppLinks : MenuBase
    {
        public AppLinks()
        {
        }

        protected override void GetGui()
        {
            if (base.Button("Get App Link"))
            {
                FB.GetAppLink(new FacebookDelegate<IAppLinkResult>(this.HandleResult));
            }
            // Off mobile the short-circuit keeps this button from being drawn at all.
            if (Constants.IsMobile && base.Button("Fetch Deferred App Link"))
            {
                FB.Mobile.FetchDeferredAppLinkData(new FacebookDelegate<IAppLinkResult>(this.HandleResult));
            }
        }
    }
}
