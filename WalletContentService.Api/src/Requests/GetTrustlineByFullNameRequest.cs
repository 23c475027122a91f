/*
 * Carries one trustline's full name; FullName must be assigned.
 */
namespace WalletContentService.Api.Requests;

public sealed class GetTrustlineByFullNameRequest
{
    public string FullName { get; set; } = null!;
}
