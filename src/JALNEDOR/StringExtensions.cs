using System.Collections.Generic;

namespace JALNEDOR
{
    public static class StringExtensions
    {
    }
}
