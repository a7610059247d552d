using Xunit;
namespace Data.Tests;
public class Smoke { [Fact] public void Builds() { } }
