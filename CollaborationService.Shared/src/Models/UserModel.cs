/*
 * Identifies a user by id and name, with an integer colour.
 */
namespace CollaborationService.Shared.Models
{
    public class UserModel
    {
        public string Name { get; set; }
        public int Color { get; set; }
        public int Id { get; set; }
    }
}
