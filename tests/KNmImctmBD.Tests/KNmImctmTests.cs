using Xunit;

namespace KNmImctmBD.Tests
{
    public class KNmImctmTests : IClassFixture<ServidorFixture>
    {
        private readonly ServidorFixture servidor;

        public KNmImctmTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void SetAppserverYProgramLogin()
        {
            KNmImctm cliente = new KNmImctm();
            object datos;
            string error;

            cliente.Set_Appserver(servidor.Direccion, "KNmImctmWCF");
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario no válido", error);
        }
    }
}
