/*
 * Wraps a UserInfo together with its power, CCash and stolen count figures, plus an Index
 * position.
 */
using Domain.Models.Entities;
using System.Numerics;

namespace Client.Models
{
    public class UserPaginatedInfo
    {
        public UserInfo UserInfo { get; set; }
        public BigInteger Power { get; set; }
        public BigInteger CCash { get; set; }
        public int StolenCount { get; set; }
        public int Index { get; set; }
    }
}
