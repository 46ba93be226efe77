/*
 * An empty model class with only a parameterless constructor.
 */
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Models;

public class ContactModel
{
    public ContactModel()
    {
    }
}
