# Settings that point every channel of the library at the gateway stand-in's default address
# (dotnet run --project stubs/PayGateway), with the test keys of stubs/keys/. Load with:
#   . stubs/settings.sh
stubs_dir=$(cd "$(dirname "${BASH_SOURCE[0]:-$0}")" && pwd)
gateway=http://127.0.0.1:18080
export KWYPAY_URL=$gateway
export UNIONPAY_URL=$gateway
export CCBPAY_URL=$gateway
export CCBPAY_REFUND_URL=$gateway
export GZNXPAY_URL=$gateway
export GZNXPAY_PRIVATE_KEY=$(cat "$stubs_dir/keys/gznx_private.txt")
export ICBCPAY_URL=$gateway
export ICBCPAY_PRIVATE_KEY=$(cat "$stubs_dir/keys/icbc_app_private.txt")
export ICBCPAY_PUBLIC_KEY=$(cat "$stubs_dir/keys/icbc_gateway_public.txt")
export UPHICOO_URL=$gateway
