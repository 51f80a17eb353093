/*
 * Packs the calendar and clock fields of a DateTimeOffset into one decimal whose digits read
 * YYYYMMDDHHmmssfff, so values with the same offset sort chronologically; the offset itself is
 * ignored.
 */
using System;

namespace Jalsavo.DataVault.Entities.Helpers {
    public static class DateTimeHelper {
        public static decimal ToNumeric(this DateTimeOffset dt) {
            decimal majorPart = (decimal) dt.Year * 10000000000000 + (decimal) dt.Month * 100000000000 + (decimal) dt.Day * 1000000000; // YYYYMMDD000000000
            // For example hour 14, minute 7, second 9 and millisecond 123 give 140709123, which
            // fills the nine low digits that majorPart leaves zero.
            decimal minorPart = (decimal) dt.Hour * 10000000 + (decimal) dt.Minute * 100000 + (decimal) dt.Second * 1000 + (decimal) dt.Millisecond; // 0000HHmmSSfff

            return majorPart + minorPart;
        }
        public static decimal ToNumericDate(this DateTimeOffset dt) {
            return (decimal) dt.Year * 10000000000000 + (decimal) dt.Month * 100000000000 + (decimal) dt.Day * 1000000000; // YYYYMMDD000000000
        }

        public static decimal ToNumericTime(this DateTimeOffset dt) {
            return (decimal) dt.Hour * 10000000 + (decimal) dt.Minute * 100000 + (decimal) dt.Second * 1000 + (decimal) dt.Millisecond; // 0000HHmmSSfff
        }
    }
}
