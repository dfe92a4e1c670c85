/*
 * Declares two positional records that carry employee summary data and team lead profile data.
 */
using LorvaNo.Domain.Enums;
using System.Net.Http.Json;
using System.Text.Json;

namespace LorvaNo.SharedUI.Services;

public record EmployeeSummaryDto(int Id, string Name, string Email, string PhoneNo, string DiscountCode, decimal CoinBalance, bool IsActive);
/// <summary>
/// Record equality compares the constituency list by reference, not by its contents.
/// </summary>
public record TeamLeadProfileDto(string Id, string UserName, string Email, string PhoneNumber, List<string> AllocatedConstituencies);
