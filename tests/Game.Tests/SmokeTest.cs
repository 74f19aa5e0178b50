/*
 * A single test that always passes, showing the project builds.
 */
using Xunit;

public class SmokeTest
{
    [Fact]
    public void Builds() { Assert.True(true); }
}
