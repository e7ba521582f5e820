/*
 * Holds a width and a height as doubles, with no logic of its own.
 */
using Microsoft.JSInterop;
namespace Client.Models
{
    public class BrowserDimension
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
