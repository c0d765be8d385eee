// Stand-in for the GFD licence key decoder, the maker's licence check. It accepts the product id and refuses
// every key, so no licence passes it here.
using System;

namespace GFD
{
    public class Decoder
    {
        public bool Init(int productId)
        {
            return true;
        }

        public bool Decode(string key)
        {
            return false;
        }

        public bool GetEvaluation()
        {
            throw new InvalidOperationException("No key has been decoded");
        }

        public bool IsEvalExpired()
        {
            throw new InvalidOperationException("No key has been decoded");
        }
    }
}
