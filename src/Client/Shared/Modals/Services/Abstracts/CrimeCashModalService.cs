/*
 * Base for modal services, keeping the Blazored IModalService in a protected field for derived
 * classes.
 */
using Blazored.Modal.Services;

namespace Client.Shared.Modals.Services.Abstracts
{
    public abstract class CrimeCashModalService
    {
        protected readonly IModalService ModalService;

        protected CrimeCashModalService(IModalService modalService)
        {
            ModalService = modalService;
        }
    }
}
