/*
 * Draws one button that asks the Facebook SDK to refresh the current access token, passing the
 * result to HandleResult.
 */
namespace Facebook.Unity.Example
{
    internal class AccessTokenMenu : MenuBase
    {
        public AccessTokenMenu()
        {
        }

        protected override void GetGui()
        {
            if (base.Button("Refresh Access Token"))
            {
                FB.Mobile.RefreshCurrentAccessToken(new FacebookDelegate<IAccessTokenRefreshResult>(this.HandleResult));
            }
        }
    }
}
