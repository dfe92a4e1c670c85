/*
 * Defines an immutable employee profile record and a mutable request class holding only the four
 * bank fields that the profile also carries. The profile's DateOfBirth and JoiningDate are
 * nullable, so either may be absent.
 */
using System;

namespace LorvaNo.Domain
{
    public record EmployeeProfileDto(
        int Id,
        string Name,
        string Email,
        string PhoneNo,
        DateTime? DateOfBirth,
        string Gender,
        string AppliedFor,
        string EducationalQualification,
        string ProfossionalQualification,
        string Experience,
        string StateName,
        string DistrictName,
        string ConstituencyName,
        string Address,
        string Message,
        bool IsActive,
        DateTime? JoiningDate,
        string DiscountCode,
        decimal CoinBalance,
        string BankName,
        string BranchName,
        string IfscCode,
        string BankAccountNumber
    );

    public class UpdateBankDetailsRequest
    {
        public string BankName { get; set; }
        public string BranchName { get; set; }
        public string IfscCode { get; set; }
        public string BankAccountNumber { get; set; }

        /// <summary>
        /// The empty constructor leaves every property null, so callers can fill fields through
        /// setters or object initializers.
        /// </summary>
        public UpdateBankDetailsRequest()
        {
        }

        /// <summary>
        /// Copies each argument unchanged and checks none of them, so null or empty values pass
        /// straight through.
        /// </summary>
        public UpdateBankDetailsRequest(string bankName, string branchName, string ifscCode, string bankAccountNumber)
        {
            BankName = bankName;
            BranchName = branchName;
            IfscCode = ifscCode;
            BankAccountNumber = bankAccountNumber;
        }
    }
}
