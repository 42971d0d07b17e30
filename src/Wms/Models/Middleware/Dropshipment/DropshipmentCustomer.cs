/*
 * Holds a dropshipment customer: id, account, client state, name, two email fields, logo, default
 * delivery type, active flag, two fixed comments and an address list. The empty constructor gives
 * a customer with blank identity and contact fields. The full constructor sets every property from
 * its arguments.
 */
using System.Collections.Generic;

namespace ValsaTor.Wms.Models.Middleware.Dropshipment
{
    public class DropshipmentCustomer
    {
        /// <summary>
        /// Sets the identity and email strings to empty and Active to false, but leaves Logo,
        /// DefaultDeliveryType, both static comments and AddressList null.
        /// </summary>
        public DropshipmentCustomer()
        {
            Id = "";
            AccountNumber = "";
            ClientState = "";
            Name = "";
            Email = "";
            NotifyEmail = "";
            Active = false;
        }

        /// <summary>
        /// staticOrderComment goes to StaticCommentOnOrder. The address list is stored as the same
        /// reference, so later changes to the caller's list show here. The two comment strings come
        /// last and have the same type, so passing them swapped still compiles.
        /// </summary>
        public DropshipmentCustomer(string id, string accountNumber, string clientState, string name, string email, string notifyEmail,string logo, string defaultDeliveryType, bool active, List<DropshipmentAddress> addressList, string staticOrderComment, string staticApportComment)
        {
            Id = id;
            AccountNumber = accountNumber;
            ClientState = clientState;
            Name = name;
            Email = email;
            NotifyEmail = notifyEmail;
            Logo = logo;
            DefaultDeliveryType = defaultDeliveryType;
            Active = active;
            StaticCommentOnOrder = staticOrderComment;
            AddressList = addressList;
            StaticApportComment = staticApportComment;
        }

        public string Id { get; set; }
        public string AccountNumber { get; set; }
        public string ClientState { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string NotifyEmail { get; set; }
        public string Logo { get; set; }
        public string DefaultDeliveryType { get; set; }
        public bool Active { get; set; }
        public string StaticCommentOnOrder { get; set; }
        public string StaticApportComment { get; set; }
        public List<DropshipmentAddress> AddressList { get; set; }
    }
}
