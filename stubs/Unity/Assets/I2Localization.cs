// Stand-in for the I2 Localization asset (I2.Loc.Localize): only the member the client scripts call.
namespace I2.Loc
{
    /// <summary>Localizes a term; here the same translations as NGUI's Localization.</summary>
    public class Localize : UnityEngine.MonoBehaviour
    {
        public static string Get(string term) { return global::Localization.Get(term); }
    }
}
