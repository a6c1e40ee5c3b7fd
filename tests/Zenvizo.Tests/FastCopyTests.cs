/*
 * These tests check FastCopy, which builds new objects or fills existing ones from another type's
 * properties. Without a registered mapping it pairs properties by name, skips those of class type
 * and those with a private setter, and only does so when its last argument is true.
 * RegisterMapping keeps a custom list of pairs per type pair in static state, so a mapping
 * registered in one test holds for every later test in the run.
 */
using Xunit;
using Zenvizo.Data;

namespace Zenvizo.Tests
{
    public class Person
    {
        public string Name { get; set; }
        public int Age { get; set; }
        public Person Friend { get; set; }
    }

    public class PersonView
    {
        public string Name { get; set; }
        public int Age { get; set; }
        public string Label { get; set; }
        public Person Friend { get; set; }
    }

    public class Customer
    {
        public string FullName { get; set; }
        public int Age { get; set; }
    }

    public class Badge
    {
        public string Name { get; private set; }
        public int Age { get; set; }
    }

    public class FastCopyTests
    {
        [Fact]
        public void PropertiesWithAPrivateSetterAreNotCopied()
        {
            // Badge.Name has a private setter, so it stays null while Age is copied.
            Badge badge = FastCopy.Create<Person, Badge>(new Person { Name = "Ann", Age = 30 }, true);
            Assert.Null(badge.Name);
            Assert.Equal(30, badge.Age);
        }

        [Fact]
        public void CreateCopiesPropertiesOfTheSameNameAndSimpleType()
        {
            Person person = new Person { Name = "Ann", Age = 30, Friend = new Person() };
            PersonView view = FastCopy.Create<Person, PersonView>(person, true);
            Assert.Equal("Ann", view.Name);
            Assert.Equal(30, view.Age);
            // Friend is of class type Person, so it is not copied even though the names and types
            // match.
            Assert.Null(view.Friend);

            // The array overload maps each element in order.
            PersonView[] views = FastCopy.Create<Person, PersonView>(new[] { person, new Person { Name = "Bob" } }, true);
            Assert.Equal(new[] { "Ann", "Bob" }, new[] { views[0].Name, views[1].Name });
        }

        [Fact]
        public void CustomBidirectionalMappingCopiesOnlyTheListedPairsBothWays()
        {
            // The last argument makes the mapping work in both directions: Person to Customer and
            // Customer to Person.
            FastCopy.RegisterMapping<Person, Customer>(new[] { new FastCopy.MappingInfo { SourceProperty = "Name", TargetProperty = "FullName" } }, true);

            Customer customer = FastCopy.Create<Person, Customer>(new Person { Name = "Ann", Age = 30 }, false);
            Assert.Equal("Ann", customer.FullName);
            // Age is not in the registered list, so it is not copied even though both types have
            // it.
            Assert.Equal(0, customer.Age);

            Person person = new Person { Age = 5 };
            FastCopy.CopyProperties(new Customer { FullName = "Bob", Age = 40 }, person, false);
            Assert.Equal("Bob", person.Name);
            // CopyProperties fills an existing object, and Age keeps its 5 since only Name is in
            // the mapping.
            Assert.Equal(5, person.Age);
        }

        [Fact]
        public void UnregisteredPairWithoutAutoGenerateThrows()
        {
            // No test registers Customer to PersonView, and with false nothing is built for it, so
            // the lookup fails with KeyNotFoundException.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => FastCopy.Create<Customer, PersonView>(new Customer(), false));
        }
    }
}
