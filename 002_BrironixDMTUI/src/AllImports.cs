/*
 * A named list of strings that adds no members of its own.
 */
using System.Collections.Generic;

namespace Brironix.DMT.UI
{
    public class AllImports : List<string>
    {
    }
}
