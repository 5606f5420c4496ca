namespace Cytefen.Connect.ViewModel.Model
{
    /// <summary>
    /// Who a settings call is for: the customer (client) id and the user's mail address.
    /// </summary>
    public class UserDetail
    {
        public string ClientId { get; set; }

        public string UserId { get; set; }

        public bool IsAdmin { get; set; }
    }
}
