/*
 * Repeatable module-level attribute holding one file name, which GetAssociatedFileNames reads back
 * from each module of an assembly.
 */
using System;

namespace Ice.Lib.Deployment
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = true)]
    public sealed class AssociatedDeploymentFileAttribute : Attribute
    {
        private readonly string fileName;

        public AssociatedDeploymentFileAttribute(string fileName)
        {
            this.fileName = fileName;
        }

        public string FileName => fileName;
    }
}
