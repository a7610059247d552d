using System.ComponentModel.DataAnnotations.Schema;

namespace LibData.zendeNo.DAO
{
    // The member of Channel that needs the older SC, which is not built.
    public partial class Channel
    {
        /// <summary>
        /// Compares the owner with SC.ID; a channel with no owner is never owned by the current
        /// user.
        /// </summary>
        [NotMapped]
        public bool CurrentUserIsOwner { get { return IdBesitzer == SC.ID; } }
    }
}
