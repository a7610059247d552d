/*
 * Bundles a Termin, a Media and a NewInformationItem into one object so the three can be passed
 * around together.
 */
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers
{
    public class NewInformationMediaTermin
    {
        public Termin Termin { get; set; }
        public Media Media { get; set; }
        public NewInformationItem NewInformation { get; set; }
    }
}
