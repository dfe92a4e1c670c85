/*
 * Holds one career application and the employee record built on it: personal and qualification
 * strings, location ids, joining and activation fields, a coin balance, login and bank strings,
 * and Razorpay contact and fund account ids. The [Required] and [EmailAddress] attributes drive
 * model validation and also make EF Core map those columns as non-null in the Career table.
 * District and AssemblyConstituency are navigations backed by cascading foreign keys, while
 * StateId and the three Selected ids are plain numbers.
 */
using System.ComponentModel.DataAnnotations;

namespace LorvaNo.Domain.Entities;

public class Career
{
    public int Id { get; set; }
    [Required] public string Name { get; set; } = string.Empty;
    [Required, EmailAddress] public string Email { get; set; } = string.Empty;
    [Required] public string PhoneNo { get; set; } = string.Empty;
    public DateTime DateOfBirth { get; set; }
    [Required] public string Gender { get; set; } = string.Empty;
    [Required] public string AppliedFor { get; set; } = string.Empty;
    [Required] public string EducationalQualification { get; set; } = string.Empty;
    [Required] public string ProfossionalQualification { get; set; } = string.Empty;
    [Required] public string Experience { get; set; } = string.Empty;
    [Required] public string Address { get; set; } = string.Empty;
    public string? Message { get; set; }
    /// <summary>
    /// [Required] on an int? turns a null id into a validation error, e.g. a form posted without a
    /// state leaves StateId null and fails. It also yields a non-null int column, so a null id
    /// cannot be saved.
    /// </summary>
    [Required] public int? StateId { get; set; }
    [Required] public int? DistrictId { get; set; }
    public District? District { get; set; }
    [Required] public int? AssemblyConstituencyId { get; set; }
    public AssemblyConstituency? AssemblyConstituency { get; set; }
    public int? SelectedStateId { get; set; }
    public int? SelectedDistrictId { get; set; }
    public int? SelectedAssemblyConstituencyId { get; set; }
    public bool IsActive { get; set; }
    public DateTime JoiningDate { get; set; }
    public string? DiscountCode { get; set; }
    public decimal CoinBalance { get; set; }
    public string? ApplicationUserId { get; set; }
    public string? EmployeeUserName { get; set; }
    public string? EmployeePassword { get; set; }
    public string? BankName { get; set; }
    public string? BranchName { get; set; }
    public string? IfscCode { get; set; }
    public string? BankAccountNumber { get; set; }
    public string? RazorpayContactId { get; set; }
    public string? RazorpayFundAccountId { get; set; }
    public bool IsPayoutProcessing { get; set; }
}
