namespace Ice.Bpm.Context
{
   using Brironix.ServiceModel.Channels;
   using System;
   using System.Collections.Generic;
   using System.Diagnostics;

   public sealed class CallContextManager : IDisposable
   {
      private List<ClientHandlerInfo> clientHandlerList = new List<ClientHandlerInfo>();
      private ContextDataSet originalCallContextData;
      private ImplBase currentObject;
      private ContextDataSet.ClientHandlerRow currentHandler;

      /// <summary>
      /// Gets the ICE service object session.
      /// </summary>
      public object Session
      {
         get { return currentObject == null ? null : currentObject.Session; }
      }
      
      /// <summary>
      /// Runs the BPM context handlers. Internal API.
      /// </summary>
      /// <param name="contextData">The context data.</param>
      /// <returns><c>true</c> means that it is time to stop looping.</returns>
      public bool RunContextHandlers(ContextDataSet contextData)
      {
         // Both request flags are reset before each round, so a request lasts for one round only.
         NeedOneMoreStep = false;
         NeedExitWOPreparation = false;

         if (contextData != null)
         {
            try
            {
               // The pending list and current row are reset every round, so handlers queued by an
               // earlier round are not carried over twice.
               clientHandlerList.Clear();
               currentHandler = null;

               if (contextData.InfoMessage.Count > 0)
               {
                  ProcessInfoMessages(contextData);
               }

               if (contextData.ClientHandler.Count > 0)
               {
                  for (int i = 0; i < contextData.ClientHandler.Count; i++)
                  {
                     ProcessHandler(contextData, contextData.ClientHandler[i]);
                  }
               }
            }
            catch (Exception)
            {
               // An exit request suppresses the restore. The finally block still accepts changes,
               // and the original exception is rethrown in either case.
               if (!NeedExitWOPreparation)
               {
                  this.RestoreCallContext(contextData);
               }

               throw;
            }
            finally
            {
               contextData.AcceptChanges();
            }
         }

         // This returns true, meaning stop, when no handler asked for another step, and also when
         // contextData is null.
         return !NeedOneMoreStep;
      }

      private void RestoreCallContext(ContextDataSet contextData)
      {
         if (contextData != null && originalCallContextData != null)
         {
            originalCallContextData.CallState.Clear();
            originalCallContextData.CallState.Merge(contextData.CallState);
            originalCallContextData.BpmData.Clear();
            originalCallContextData.BpmData.Merge(contextData.BpmData);
            originalCallContextData.ClientHandler.Merge(contextData.ClientHandler);
            contextData.Clear();

            // --------------
            // NORVETRA and EMA hack:
            // They work nice and without support of client handlers.
            // Maybe useful for ASMX web services clients.
            if (originalCallContextData.Client.Count > 0 && originalCallContextData.Client[0]["ClientType"] != DBNull.Value)
            {
               string clientType = originalCallContextData.Client[0].ClientType.ToUpper();
               if (clientType == "WEBSERVICES" || clientType == "EWACLIENT" || clientType == "EMACLIENT")
               {
                  contextData.Merge(originalCallContextData);
                  return;
               }
            }

            // --------------
            // InfoMessage handler works with the Ice.Bpm.Session
            // and we do not want to have additional messages.
            originalCallContextData.InfoMessage.Clear();

            // --------------
            // ClientHandler affects on the Ice.Bpm.Session
            // and may stop the service call output, so...
            originalCallContextData.ClientHandler.Clear();

            // Only handlers that called RequestOneMoreStep in the last round are re-added. Each
            // gets a new Guid, the flag false and an empty string, so it runs again on the next
            // call.
            foreach (ClientHandlerInfo h in clientHandlerList)
            {
               originalCallContextData.ClientHandler.AddClientHandlerRow(
                  h.HandlerID,
                  h.Data,
                  false,
                  Guid.NewGuid(),
                  string.Empty);
            }

            clientHandlerList.Clear();

            contextData.Merge(originalCallContextData);
            contextData.AcceptChanges();
         }
      }

      /// <summary>
      /// Gets a value indicating whether [need one more step].
      /// </summary>
      /// <value><c>true</c> if [need one more step]; otherwise, <c>false</c>.</value>
      public bool NeedOneMoreStep
      {
         get;
         private set;
      }

      /// <summary>
      /// Gets a value indicating whether [need exit w o preparation].
      /// </summary>
      /// <value><c>true</c> if [need exit w o preparation]; otherwise, <c>false</c>.</value>
      public bool NeedExitWOPreparation
      {
         get;
         private set;
      }

      /// <summary>
      /// Gets or sets a value indicating whether [need clear state].
      /// </summary>
      /// <value><c>true</c> if [need clear state]; otherwise, <c>false</c>.</value>
      public bool NeedClearState
      {
         get;
         set;
      }

      /// <summary>
      /// Forces the BPM engine to one more call.
      /// </summary>
      public void RequestOneMoreStep()
      {
         NeedOneMoreStep = true;
         if (currentHandler != null)
         {
            clientHandlerList.Add(
               new ClientHandlerInfo(
                  currentHandler.HandlerId, 
                  currentHandler.Data));
         }
      }

      /// <summary>
      /// Requests exit immediately without context preparation.
      /// </summary>
      public void RequestExitWOPreparation()
      {
         NeedExitWOPreparation = true;
      }

      /// <summary>
      /// This copies the id and data out of the row, because ClientHandler rows are cleared before
      /// the list is replayed.
      /// </summary>
      private readonly struct ClientHandlerInfo
      {
         private readonly string data;
         private readonly string handlerID;

         public string Data => this.data;

         public string HandlerID => this.handlerID;

         public ClientHandlerInfo(string handlerID, string data)
         {
            this.data = data;
            this.handlerID = handlerID;
         }
      }

      private void ProcessInfoMessages(ContextDataSet contextData)
      {
         CallHandler("InfoMessageHandler", contextData);
      }

      private void ProcessHandler(ContextDataSet contextData, ContextDataSet.ClientHandlerRow handlerData)
      {
         currentHandler = handlerData;
         CallHandler(handlerData.HandlerId, contextData);
      }

      private void CallHandler(string handlerId, ContextDataSet contextData)
      {
         ICallContextHandlerBase handler = ContextHandlerFactory.GetHandler(handlerId);
         if (handler != null)
         {
            // ICallContextHandler is tested first. If a handler implements both interfaces, only
            // the single-argument Handle runs. A handler implementing neither is skipped silently.
            ICallContextHandler handlerCurr = handler as ICallContextHandler;
            if (handlerCurr != null)
            {
               handlerCurr.Handle(contextData);
               return;
            }

            ICallContextHandler2 handlerCtx = handler as ICallContextHandler2;
            if (handlerCtx != null)
            {
               handlerCtx.Handle(this, contextData);
               return;
            }

            return;
         }

         // An unregistered id is only traced and not thrown, so the remaining handlers still run.
         Trace.WriteLine(string.Format("No client handler is registered for the '{0}' id", handlerId));
      }

      /// <summary>
      /// Prepares the call.
      /// </summary>
      /// <param name="contextData">The context data.</param>
      public void InitCall(ContextDataSet contextData)
      {
         NeedClearState = false;
         if (contextData != null)
         {
            contextData.AcceptChanges();
            CallContextFunctions.SetCallContextStepInfoPrompt(contextData, false);
            // The snapshot is taken after AcceptChanges, so RestoreCallContext starts from
            // unmodified rows. Without InitCall, originalCallContextData stays null and restoring
            // does nothing.
            this.originalCallContextData = new ContextDataSet();
            this.originalCallContextData.Merge(contextData);
         }
      }

      /// <summary>
      /// Finishes the call.
      /// </summary>
      /// <param name="contextData">The context data.</param>
      public void FinishCall(ContextDataSet contextData)
      {
         if (contextData != null)
         {
            if (!NeedExitWOPreparation)
            {
               RestoreCallContext(contextData);
            }
            else
            {
               CallContextFunctions.SetCallContextStepInfoPrompt(contextData, true);
            }

            // This applies even after an exit without preparation. InitCall resets the flag for
            // each call.
            if (NeedClearState)
            {
               contextData.CallState.Clear();
               contextData.AcceptChanges();
            }
         }
      }

      /// <summary>
      /// Performs application-defined tasks associated with freeing,
      /// releasing, or resetting unmanaged resources.
      /// </summary>
      public void Dispose()
      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
      }

      private void Dispose(bool disposing)
      {
         this.clientHandlerList = null;
         if (this.originalCallContextData != null)
         {
            this.originalCallContextData.Dispose();
            this.originalCallContextData = null;
         }

      }

      /// <summary>
      /// Not public. Do not use.
      /// </summary>
      /// <param name="bo">The BO.</param>
      internal void SetBO(ImplBase bo)
      {
         this.currentObject = bo;
      }
   }
}
