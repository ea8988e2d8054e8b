/*
 * Overrides the loader's Facebook property to hand back an IOSFacebook component obtained from
 * FBComponentFactory.GetComponent with IfNotExist.AddNew.
 */
using UnityEngine;
using Facebook.MiniJSON;

namespace Facebook
{
    public class IOSFacebookLoader : FB.CompiledFacebookLoader
    {
        protected override IFacebook fb
        {
            get
            {
                return FBComponentFactory.GetComponent<IOSFacebook>(IfNotExist.AddNew);
            }
        }
    }
}
