/*
 * Classifies an id by MainType and SubType, with an integer SubTypeValue alongside.
 */
using Melvator.Types;

namespace Melvator.Data
{
    public class VariousItemTypeData
    {
        public VariousItemTypeData()
        {
        }


        public string Id { get; set; }

        public MainType MainType { get; set; }

        public SubType SubType { get; set; }

        public int SubTypeValue { get; set; }
    }
}
