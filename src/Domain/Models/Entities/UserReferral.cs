/*
 * Pairs a user address with a DateTime.
 */
using System;

namespace Domain.Models.Entities;

public class UserReferral
{
    public string UserAddress { get; set; }
    public DateTime DateTime { get; set; }
}
