/*
 * Serializable pass/fail threshold: a public numeric value paired with a greater-than, less-than
 * or disabled sign.
 */
using System;
using System.Xml.Serialization;

namespace Jalsavo.Sdk.Devices.Id.Business
{
    [Serializable]
    public class PassFailCriteria
    {

        public enum Sign
        {
            Greater_Than,
            Less_Than,
            Disabled,
        }

        public double _Value;
        public Sign _Sign;

    }
}
