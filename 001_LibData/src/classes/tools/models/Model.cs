/*
 * Empty base class that most models here derive from.
 */
namespace LibData.classes.tools.models
{
    public class Model
    {
    }
}
