/*
 * A Xamarin.Forms view that holds an ad unit identifier in a bindable property whose default is an
 * empty string, and that exposes a set of static ad unit ID strings.
 */
using Xamarin.Forms;

namespace TALBEZO
{
    public class AdMobView : View
    {
        /// <summary>
        /// These fields are public, static and not readonly, so an assignment anywhere changes the
        /// value for every later reader.
        /// </summary>
        public static string interstitialAndroid = "ca-app-pub-XXXXXXXXXXXXXXXX/INTERSTITIAL_ANDROID";

        public static string chanelList = "ca-app-pub-XXXXXXXXXXXXXXXX/CHANEL_LIST";
        public static string chanelDocCripto = "ca-app-pub-XXXXXXXXXXXXXXXX/CHANEL_DOC_CRIPTO";
        public static string chanelWrite = "ca-app-pub-XXXXXXXXXXXXXXXX/CHANEL_WRITE";
        public static string chanelNew1 = "ca-app-pub-XXXXXXXXXXXXXXXX/CHANEL_NEW_1";
        public static string chanelNew2 = "ca-app-pub-XXXXXXXXXXXXXXXX/CHANEL_NEW_2";


        public static string keyList = "ca-app-pub-XXXXXXXXXXXXXXXX/KEY_LIST";
        public static string keyDocRead = "ca-app-pub-XXXXXXXXXXXXXXXX/KEY_DOC_READ";
        public static string keyRead = "ca-app-pub-XXXXXXXXXXXXXXXX/KEY_READ";
        public static string keyNew1 = "ca-app-pub-XXXXXXXXXXXXXXXX/KEY_NEW_1";
        public static string keyNew2 = "ca-app-pub-XXXXXXXXXXXXXXXX/KEY_NEW_2";


        public static string admobIOS = "ca-app-pub-XXXXXXXXXXXXXXXX/ADMOB_IOS";
      
        public static string admobIOS2 = "ca-app-pub-XXXXXXXXXXXXXXXX/ADMOB_IOS_2";





        /// <summary>
        /// The ad unit identifier
        /// </summary>
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create("AdUnitId", typeof(string), typeof(AdMobView), string.Empty);

        /// <summary>
        /// Gets or sets the ad unit identifier.
        /// </summary>
        /// <value>The ad unit identifier.</value>
        public string AdUnitId
        {
            // Until a value is set, GetValue returns the empty-string default given to
            // AdUnitIdProperty.
            get { return (string)GetValue(AdUnitIdProperty); }
            // Setting the value through the bindable property lets data bindings and
            // property-changed notifications see the change.
            set { SetValue(AdUnitIdProperty, value); }
        }
    }
}
