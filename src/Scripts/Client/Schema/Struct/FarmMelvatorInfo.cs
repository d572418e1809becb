/*
 * Holds a single settable DataId string, which starts null because the constructor is empty.
 */
namespace Melvator.Struct
{
    public class FarmMelvatorInfo
    {
        public FarmMelvatorInfo ()
        {

        }

        public string DataId {
            get;
            set;
        }
    }
}
