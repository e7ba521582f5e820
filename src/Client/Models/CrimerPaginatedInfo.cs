/*
 * Crimer info extended with a stolen count and an Index position.
 */
using Domain.Models.Entities;
using System;

namespace Client.Models
{
    public class CrimerPaginatedInfo : CrimerInfo
    {
        public int StolenCount { get; set; }
        public int Index { get; set; }
    }
}
