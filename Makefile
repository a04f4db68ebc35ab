# Builds the page's own code and the stand-ins with Mono's mcs into the site's bin folder.
MCS = mcs
BIN = src/bin

all: $(BIN)/Stubs.dll $(BIN)/POS.dll

$(BIN)/Stubs.dll: $(wildcard stubs/*.cs)
	mkdir -p $(BIN)
	$(MCS) -target:library -out:$@ -r:System.Web -r:System.Data -r:System.Drawing -r:Mono.Data.Sqlite $^

$(BIN)/POS.dll: $(BIN)/Stubs.dll $(wildcard lib/*.cs) src/e4/7sell_rpt5.aspx.cs
	$(MCS) -target:library -out:$@ -r:$(BIN)/Stubs.dll -r:System.Web -r:System.Web.Extensions -r:System.Data \
		-r:System.Drawing -r:System.Configuration $(filter %.cs,$^)

test: all
	bash tests/run.sh

start: all
	bash start.sh

clean:
	rm -rf $(BIN)

.PHONY: all test start clean
