/*
 * Repeatable module-level attribute holding one file name; GetAssociatedAssemblyNames in the
 * retriever base yields each one as an associated assembly name.
 */
using System;

namespace Ice.Lib.Deployment
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = true)]
    public sealed class AssociatedDeploymentAssemblyAttribute : Attribute
    {
        private readonly string fileName;

        public AssociatedDeploymentAssemblyAttribute(string fileName)
        {
            this.fileName = fileName;
        }

        public string FileName => fileName;
    }
}
