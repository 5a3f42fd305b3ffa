/*
 * Defines WCF operations to list companies, update a company and return the stored result, and add
 * a client record. The contract uses an empty namespace and is hidden from COM.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Ralvorix.Echo.Server.Domain.Model;

namespace Ralvorix.Echo.Server.IService
{
    [ServiceContract(Namespace = "")]
    [ComVisible(false)]
    public interface IReferenceDataService
    {
        [OperationContract]
        List<Company> GetCompanies();

        [OperationContract]
        Company UpdateCompany(Company company);

        [OperationContract]
        void AddClient(Domain.Model.Client client);
    }
}
