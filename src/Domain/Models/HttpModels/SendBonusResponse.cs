/*
 * Reports a bonus send's status as text.
 */
namespace Domain.Models.HttpModels;

public class SendBonusResponse
{
    public string Status { get; set; }
}
