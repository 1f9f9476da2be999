/*
 * These tests send exceptions through the shape the server puts on the wire: ToFault wraps an
 * exception in a typed fault, and ExceptionFunctions.GetExceptionFromFault has to give back the
 * same exception type with its message and business-object data. The same business-object
 * exception is also checked as column errors on a DataSet and as an HTTP status with error
 * details.
 */
namespace Brironix.ServiceModel.Tests
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Net;
    using System.ServiceModel;
    using Ice.Api.Exceptions;
    using Ice.Common;
    using Xunit;

    public class ExceptionTests
    {
        /// <summary>What the server puts on the wire for an exception.</summary>
        private static FaultException<BrironixFaultDetail> ToFault(Exception ex)
        {
            var detail = new BrironixFaultDetail(ex, false);
            (ex as BrironixTemplateExceptionBase)?.StartCopyToData(ex, ref detail, false);
            return new FaultException<BrironixFaultDetail>(detail, ex.Message);
        }

        [Fact]
        public void Fault_becomes_the_typed_exception_with_its_data()
        {
            // Finds every concrete, non-generic exception type in Ice.Common that has a
            // constructor taking only a message.
            var exceptionTypes = typeof(ExceptionBase).Assembly.GetTypes()
                .Where(t => t.Namespace == "Ice.Common" && typeof(Exception).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType
                            && t.GetConstructor(new[] { typeof(string) }) != null)
                .ToList();
            // Makes sure the scan found a known type, so an empty list cannot let the loop pass
            // without checking anything.
            Assert.Contains(typeof(InvalidTokenException), exceptionTypes);

            foreach (var type in exceptionTypes)
            {
                // The message includes the type name, so a mix-up between types shows up in the
                // message check.
                var original = (Exception)Activator.CreateInstance(type, "went wrong " + type.Name);
#pragma warning disable CS0618
                var translated = ExceptionFunctions.GetExceptionFromFault(ToFault(original));
#pragma warning restore CS0618
                // IsType requires the exact type, not a base class.
                Assert.IsType(type, translated);
                Assert.Contains("went wrong " + type.Name, translated.Message);
            }

            var rowId = Guid.NewGuid();
            var bo = new BusinessObjectException("Part is not valid", "Part", "PartNum", rowId, null);
#pragma warning disable CS0618
            var boBack = Assert.IsType<BusinessObjectException>(ExceptionFunctions.GetExceptionFromFault(ToFault(bo)));
#pragma warning restore CS0618
            var message = Assert.Single(boBack.ExceptionMessageList);
            Assert.Equal("Part", message.Table);
            Assert.Equal("PartNum", message.Field);
            // The table, field and row id carried by the single message all survive the round
            // trip.
            Assert.Equal(rowId, message.RowId);

            // an exception type this side does not know comes back as a server exception
            var unknown = new BrironixFaultDetail("from elsewhere");
            // A detail built from a message alone stands for a type this side does not know.
            Assert.IsType<BrironixServerException>(unknown.GetExceptionFromFault(new Exception("from elsewhere"), new DataSet[0]));
        }

        [Fact]
        public void Business_object_message_keeps_its_type_through_the_fault()
        {
            var bo = new BusinessObjectException(new BusinessObjectMessage("Check the price", "Part", "UnitPrice", Guid.Empty, BusinessObjectMessageType.Warning, "", ""));
#pragma warning disable CS0618
            var boBack = Assert.IsType<BusinessObjectException>(ExceptionFunctions.GetExceptionFromFault(ToFault(bo)));
#pragma warning restore CS0618
            // The message type (Warning) survives the fault as well as the text.
            Assert.Equal(BusinessObjectMessageType.Warning, Assert.Single(boBack.ExceptionMessageList).Type);
        }

        [Fact]
        public void Business_object_errors_are_set_on_the_dataset_row()
        {
            var ds = new DataSet();
            var table = ds.Tables.Add("Part");
            table.Columns.Add("PartNum");
            table.Rows.Add("P-1");

            ExceptionFunctions.SetErrorsToDataset(new BusinessObjectException("Part is not valid", "Part", "PartNum", Guid.Empty, null), ds);
            // The message lands as the column error on the row of the named table and field.
            Assert.Equal("Part is not valid", table.Rows[0].GetColumnError("PartNum"));

            // An exception that is not a business-object exception sets nothing, so the earlier
            // column error is still there.
            ExceptionFunctions.SetErrorsToDataset(new InvalidOperationException("ignored"), ds);
            Assert.False(string.IsNullOrEmpty(table.Rows[0].GetColumnError("PartNum")));
        }

        [Fact]
        public void Api_response_maps_exceptions_to_status_codes()
        {
            var bo = ApiExceptionResponse.Create(new BusinessObjectException("Part is not valid", "Part", "PartNum", Guid.Empty, null));
            // A business-object exception maps to BadRequest and carries its table in the error
            // details.
            Assert.Equal(HttpStatusCode.BadRequest, bo.HttpStatus);
            Assert.Equal("Part", Assert.Single(bo.ErrorDetails).Table);

            var other = ApiExceptionResponse.Create(new InvalidOperationException("boom"));
            // Any other exception maps to InternalServerError and is marked as not visible on the
            // client.
            Assert.Equal(HttpStatusCode.InternalServerError, other.HttpStatus);
            Assert.False(other.VisibleOnClient);
        }
    }
}
