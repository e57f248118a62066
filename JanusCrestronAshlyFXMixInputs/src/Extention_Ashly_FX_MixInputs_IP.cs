/*
 * Declares an Extension subclass whose only constructor forwards id and name unchanged to the
 * base.
 */
using ExtensionSolution;

namespace Janus.Crestron.Ashly.FX_MixInputs
{
    public class Extention_Ashly_FX_MixInputs_IP : Extension
    {
        #region Ctor

        public Extention_Ashly_FX_MixInputs_IP(string id, string name) :
            base(id, name)
        {

        }
        #endregion
    }
}
