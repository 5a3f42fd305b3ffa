/*
 * Checks the asset controller's MAC and AssetUnique rules, and the relay configuration's
 * reachability check, against SQLite tables rebuilt for every test. The constructor recreates four
 * tables with NOCASE text columns. Asset 1 holds a MAC as its AssetUnique. Asset 2 holds another
 * MAC in the MAC table, and the relay row is enabled for 127.0.0.1. The tests then call the
 * controllers directly, read the results back with SQL, and for the relay open and close a local
 * TCP port.
 */
using System;
using System.Net;
using System.Net.Sockets;
using GARTATRO;
using GARTATRO.Controllers;
using GARTATRO.Controllers.Aws;
using GARTATRO.Controllers.Azure;
using GARTATRO.DAL;
using GARTATRO.Enums;
using GARTATRO.Exceptions;
using Xunit;

namespace Tests.Web
{
    /// <summary>An asset's MAC and AssetUnique checks, and the DalteLor relay's state, over a fresh SQLite file.</summary>
    [Collection("Web DB")]
    public class AssetAndRelayTests
    {
        public AssetAndRelayTests()
        {
            // xUnit builds a new instance for each test, so every test starts from these rows. The
            // NOCASE columns make MAC lookups match whatever the letter case.
            WebDb.Fresh(
                "CREATE TABLE tblAssets (AssetID INTEGER PRIMARY KEY AUTOINCREMENT, Assettype INT, Domain TEXT, AssetName TEXT, IPAddress TEXT, Mac TEXT, AssetUnique TEXT COLLATE NOCASE)",
                "CREATE TABLE tblAssetMacAddress (MacID INTEGER PRIMARY KEY AUTOINCREMENT, AssetID INT, Mac TEXT COLLATE NOCASE)",
                "CREATE TABLE tsysASServers (Servername TEXT COLLATE NOCASE, Listenport INT)",
                "CREATE TABLE tblDalteLorRelayConfig (Enabled BIT, ServerName TEXT, RelayErrorMessage TEXT, RequestValidation BIT, RequestOverride BIT, OverrideAvailable BIT)",
                "INSERT INTO tblAssets (Assettype, Domain, AssetName, IPAddress, Mac, AssetUnique) VALUES (16, '', 'printer', '10.0.0.5', '', '00:11:22:33:44:55')",
                "INSERT INTO tblAssets (Assettype, Domain, AssetName, IPAddress, Mac, AssetUnique) VALUES (16, '', 'switch', '10.0.0.6', '', '10.0.0.6\\1')",
                "INSERT INTO tblAssetMacAddress (AssetID, Mac) VALUES (2, 'AA:BB:CC:DD:EE:FF')",
                "INSERT INTO tblDalteLorRelayConfig VALUES (1, '127.0.0.1', NULL, 0, 1, 1)");
        }

        /// <summary>
        /// Wires the controller with new repositories for every collaborator.
        /// </summary>
        private static AssetController Assets()
        {
            return new AssetController(new AssetRepository(), new VmwareRepository(), new DalteLorRepository(), new AssetMacAddressRepository(),
                new OidRepository(), new AzureController(new AzureRepository()), new IntuneRepository(), new AwsController(new AwsRepository()));
        }

        [Fact]
        public void AMacInUseByAnotherAssetIsRefusedWithThatAssetsId()
        {
            var assets = Assets();
            // The exception's Data carries the ID of the asset already using the MAC: 1 through
            // its AssetUnique, and 2 through its MAC table row, which matches despite the lower
            // case.
            Assert.Equal("1", Assert.Throws<CustomException>(() => assets.ValidateAssetMac("00:11:22:33:44:55", 2)).Data);
            Assert.Equal("2", Assert.Throws<CustomException>(() => assets.ValidateAssetMac("aa:bb:cc:dd:ee:ff", 1)).Data);
            // An asset may keep its own MAC.
            assets.ValidateAssetMac("00:11:22:33:44:55", 1);
            // The dash-separated form of asset 2's MAC passes for asset 3, so a MAC written with
            // dashes is not matched against the colon form.
            assets.ValidateAssetMac("AA-BB-CC-DD-EE-FF", 3);

            Assert.Throws<CustomException>(() => assets.UpdateAssetUnique(2, "00:11:22:33:44:55", "Mac"));
            // The lower-case MAC is asset 2's own, so it is accepted and stored exactly as
            // written.
            assets.UpdateAssetUnique(2, "aa:bb:cc:dd:ee:ff", "Mac");
            Assert.Equal("aa:bb:cc:dd:ee:ff", DB.ExecuteScalar("SELECT AssetUnique FROM tblAssets WHERE AssetID = 2"));

            assets.SaveAssetMac("aa:bb:cc:dd:ee:ff", 2);
            assets.SaveAssetMac("00:11:22:33:44:55", 2);
            // Saving a MAC the asset already has, in another case, adds no row. The second MAC is
            // saved even though asset 1 holds it as its AssetUnique, so the count is 2.
            Assert.Equal(2, DB.ExecuteScalar("SELECT COUNT(*) FROM tblAssetMacAddress WHERE AssetID = 2"));
        }

        [Fact]
        public void AnEnabledRelayWhoseServerDoesNotAnswerIsDown()
        {
            // Port 0 lets the system choose a free port, which is then registered as the server's
            // listen port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            DB.ExecuteNonQuery("INSERT INTO tsysASServers (Servername, Listenport) VALUES ('127.0.0.1', @port)", DB.NewDBParameter("@port", port));
            try
            {
                var up = new DalteLorController().GetDalteLorRelayConfig();
                // While the port accepts connections, the stored override stays on and no error
                // message is set.
                Assert.True(up.RequestOverride && string.IsNullOrEmpty(up.RelayErrorMessage));
            }
            finally
            {
                listener.Stop();
            }

            // Once the listener has stopped, the same port refuses connections and the
            // configuration is reported as down.
            var down = new DalteLorController().GetDalteLorRelayConfig();
            Assert.Equal("Scanserver down.", down.RelayErrorMessage);
            // The stored row has validation off and override on, so both values shown here are
            // replaced when the server does not answer.
            Assert.True(down.RequestValidation);
            Assert.False(down.RequestOverride || down.OverrideAvailable);
        }
    }
}
