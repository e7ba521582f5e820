// Stand-in for the Blazored.Modal package, written from this project's callers.
using System.Threading.Tasks;

namespace Blazored.Modal.Services;

public interface IModalReference
{
    Task<ModalResult> Result { get; }
}
