/*
 * SQLite table row for one staff account, with one column per public property; the database fills
 * ID on insert.
 */
using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Staff account: login, 4-digit access code and access level (Preferences.UserAccess index).
    /// </summary>
    public class Users
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Name { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string Code { get; set; }
        public int Access { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Remote, AvatarIndex and DeviceID are independent columns with no checks or links between
        /// them.
        /// </summary>
        public bool Remote { get; set; }
        public string Photo { get; set; }
        public string AvatarBackground { get; set; }
        public int AvatarIndex { get; set; }
        public string DeviceID { get; set; }
    }
}
