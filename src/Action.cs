/*
 * Declares a two-valued choice: skip an item or update it.
 */
using System;

namespace Selletec.ErpLink.VismaGlobal
{
    public enum Action
    {
        Skip,
        Update,
    }
}
