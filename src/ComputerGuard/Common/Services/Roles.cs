/*
 * Plain data for a logged-in account (id, name, role, customer id and project id), plus string
 * constants that name the roles.
 */
namespace ComputerGuard.Common.Services
{
    public class LoginDetails
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Role { get; set; }
        public int CustomerID { get; set; }
        public int ProjectID { get; set; }
    }

    public class Roles
    {
        public const string User = "User";
        public const string MainOffice = "MainOffice";
        public const string ProjectManager = "ProjectManager";
        public const string SuperManager = "SuperManager";
        public const string Admin = "Admin";
    }
}
