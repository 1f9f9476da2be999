/*
 * Gives launcher tests a disposable folder layout: an install folder that becomes the current
 * directory, and a deployment folder whose Client subfolder holds server config and emitted
 * assemblies. The constructor creates both config folders and switches the current directory.
 * Dispose switches it back before deleting the whole tree. The current directory and AppDomain
 * data are shared by the whole process, which is why the assembly attribute turns off parallel
 * test runs.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Brironix.Tests
{
   /// <summary>
   /// A client install folder (the current directory while the test runs) and a local deployment
   /// folder, as the launcher finds them.
   /// </summary>
   internal sealed class DeploymentSite : IDisposable
   {
      /// <summary>
      /// AppDomain data key that the emitted ShowDialog method sets to its own class name, so a
      /// test can tell which class was launched.
      /// </summary>
      public const string LaunchedKey = "Brironix.Tests.Launched";

      private readonly string root;
      private readonly string previousDirectory;

      public DeploymentSite()
      {
         root = Path.Combine(Path.GetTempPath(), "brironix-tests-" + Guid.NewGuid().ToString("N"));
         Install = Path.Combine(root, "install");
         Deploy = Path.Combine(root, "deploy");
         Client = Path.Combine(Deploy, "Client");
         // CreateDirectory also creates every missing parent, so these two calls build the whole
         // tree under the unique root.
         Directory.CreateDirectory(Path.Combine(Install, "config"));
         Directory.CreateDirectory(Path.Combine(Client, "config"));
         // Saved before switching so Dispose can restore it.
         previousDirectory = Directory.GetCurrentDirectory();
         Directory.SetCurrentDirectory(Install);
      }

      public string Install { get; }

      public string Deploy { get; }

      public string Client { get; }

      public static string ConfigXml(string deployPath, string version, string deploymentType = "Auto",
         string appServerUrl = "net.tcp://127.0.0.1/ERP", string extra = "")
      {
         // Values are inserted as given; extra goes just before the closing configuration tag,
         // after deploymentSettings.
         return "<configuration><appSettings>"
            + "<AppServerURL value=\"" + appServerUrl + "\" />"
            + "<Version value=\"" + version + "\" />"
            + "</appSettings><deploymentSettings>"
            + "<deploymentType value=\"" + deploymentType + "\" />"
            + "<deploymentServer uri=\"" + deployPath + "\" />"
            + "</deploymentSettings>" + extra + "</configuration>";
      }

      public void WriteLocalConfig(string xml)
      {
         // Local config goes under the install folder and server config under the deployment
         // Client folder, both named test.sysconfig.
         File.WriteAllText(Path.Combine(Install, "config", "test.sysconfig"), xml);
      }

      public void WriteServerConfig(string xml)
      {
         File.WriteAllText(Path.Combine(Client, "config", "test.sysconfig"), xml);
      }

      /// <summary>
      /// Writes a small assembly into the deployment folder with a class whose ShowDialog records
      /// the class name in the AppDomain data under <see cref="LaunchedKey"/>.
      /// </summary>
      public void EmitLaunchAssembly(string fileName, string className)
      {
         var name = new AssemblyName(Path.GetFileNameWithoutExtension(fileName));
         // The assembly is defined for saving into the Client folder, so Save below writes its
         // file there.
         AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, Client);
         // The module file name is the same name later passed to Save, so the assembly is a single
         // file.
         ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule(name.Name, fileName);
         TypeBuilder typeBuilder = moduleBuilder.DefineType(className, TypeAttributes.Public | TypeAttributes.Class);
         typeBuilder.DefineDefaultConstructor(MethodAttributes.Public);
         ILGenerator il = typeBuilder.DefineMethod("ShowDialog", MethodAttributes.Public, typeof(void), Type.EmptyTypes).GetILGenerator();
         // Pushes the current AppDomain, then the key and the class name, and calls
         // SetData(string, object); a string needs no boxing for the object parameter.
         il.Emit(OpCodes.Call, typeof(AppDomain).GetProperty("CurrentDomain").GetGetMethod());
         il.Emit(OpCodes.Ldstr, LaunchedKey);
         il.Emit(OpCodes.Ldstr, className);
         il.Emit(OpCodes.Callvirt, typeof(AppDomain).GetMethod("SetData", new[] { typeof(string), typeof(object) }));
         il.Emit(OpCodes.Ret);
         // The type must be created before the assembly is saved.
         typeBuilder.CreateType();
         assemblyBuilder.Save(fileName);
      }

      public void Dispose()
      {
         // Restored before the delete, so the current directory no longer points into the tree.
         Directory.SetCurrentDirectory(previousDirectory);
         try
         {
            Directory.Delete(root, true);
         }
         catch (IOException)
         {
            // loaded assemblies may keep their files
         }
         catch (UnauthorizedAccessException)
         {
         }
      }
   }
}
